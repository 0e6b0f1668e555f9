/*
 * Checks ManagedThread through the Thread it holds, which Worker reads by member name so tests can
 * Join it: tasks run in order, each id reaches its callback, and Kill or KillImmediately end the
 * worker.
 */
using System.Collections.Generic;
using System.Threading;
using Lotus.Threading;
using Xunit;

namespace Tests
{
    public class ThreadingTests
    {
        static Thread Worker(ManagedThread thread)
        {
            return (Thread)GameDriver.Get(thread, "thread");
        }

        [Fact]
        public void TasksRunInOrderOnTheWorkerAndReportTheirIdThenKillStopsIt()
        {
            ManagedThread thread = new ManagedThread(3);
            List<string> ran = new List<string>();
            ManualResetEvent done = new ManualResetEvent(false);

            // The id-7 task's callback gets 7 before the next task runs, and the third task's
            // callback signals done, after which the list holds exactly three entries.
            thread.AddTask(new ThreadTask(() => ran.Add("first"), id => ran.Add("finished " + id), 7));
            thread.AddTask(new ThreadTask(() => ran.Add("second")));
            thread.AddTask(new ThreadTask(() => { }, id => done.Set(), 8));
            Assert.True(done.WaitOne(5000));
            Assert.Equal(new[] { "first", "finished 7", "second" }, ran);

            thread.Kill();
            Assert.True(Worker(thread).Join(5000));
            // Once the worker has exited after Kill, a task added later never runs.
            thread.AddTask(new ThreadTask(() => ran.Add("late")));
            Thread.Sleep(50);
            Assert.Equal(3, ran.Count);
            thread.KillImmediately();
        }

        [Fact]
        public void KillImmediatelyStopsAWorkerInTheMiddleOfItsTask()
        {
            ManagedThread thread = new ManagedThread(3);
            ManualResetEvent started = new ManualResetEvent(false);
            bool finished = false;
            thread.AddTask(new ThreadTask(() => { started.Set(); Thread.Sleep(Timeout.Infinite); finished = true; }));
            Assert.True(started.WaitOne(5000));

            // KillImmediately ends a task blocked in an infinite Sleep, so the line after that
            // Sleep never runs.
            thread.KillImmediately();
            thread.Kill();

            Assert.True(Worker(thread).Join(5000));
            Assert.False(finished);
        }
    }
}
