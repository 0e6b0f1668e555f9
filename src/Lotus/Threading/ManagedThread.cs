using System.Collections.Generic;
using System.Threading;

namespace Lotus.Threading
{
    /// <summary>
    /// One worker thread that runs queued tasks in order. It is a background thread, so it never
    /// keeps the process alive.
    /// </summary>
    public class ManagedThread
    {
        /// <summary>
        /// The Xbox 360 hardware thread the worker is meant to run on. Processor affinity can only
        /// be set on the Xbox build, so here it is only kept.
        /// </summary>
        int hardwareThread;
        Queue<ThreadTask> tasks = new Queue<ThreadTask>();
        bool killed = false;
        Thread thread;

        public ManagedThread(int hardwareThread)
        {
            this.hardwareThread = hardwareThread;
            thread = new Thread(Work);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Queues a task from any thread; the worker runs it after those queued before it.
        /// </summary>
        public void AddTask(ThreadTask task)
        {
            lock (tasks)
            {
                tasks.Enqueue(task);
                Monitor.Pulse(tasks);
            }
        }

        /// <summary>
        /// The worker stops once its current task ends; tasks still queued do not run.
        /// </summary>
        public void Kill()
        {
            lock (tasks)
            {
                killed = true;
                Monitor.Pulse(tasks);
            }
        }

        /// <summary>
        /// The worker stops at once: an idle worker wakes and ends, and a running task is
        /// interrupted at its next wait.
        /// </summary>
        public void KillImmediately()
        {
            Kill();
            thread.Interrupt();
        }

        void Work()
        {
            try
            {
                while (true)
                {
                    ThreadTask task;
                    lock (tasks)
                    {
                        while (!killed && tasks.Count == 0)
                        {
                            Monitor.Wait(tasks);
                        }
                        if (killed)
                        {
                            return;
                        }
                        task = tasks.Dequeue();
                    }
                    task.Run();
                }
            }
            catch (ThreadInterruptedException)
            {
            }
        }
    }
}
