namespace Lotus.Threading
{
    /// <summary>
    /// Takes no arguments and returns nothing, so any input or result has to go through captured
    /// state.
    /// </summary>
    public delegate void ThreadTaskDelegate();

    /// <summary>
    /// A unit of work for a ManagedThread. Once it has run, the finished delegate, where one was
    /// given, is called with the task id.
    /// </summary>
    public class ThreadTask
    {
        ThreadTaskDelegate task;
        TaskFinishedDelegate finished;
        int taskId;

        public ThreadTask(ThreadTaskDelegate task)
        {
            this.task = task;
        }

        public ThreadTask(ThreadTaskDelegate task, TaskFinishedDelegate finished, int taskId)
        {
            this.task = task;
            this.finished = finished;
            this.taskId = taskId;
        }

        public void Run()
        {
            task();
            if (finished != null)
            {
                finished(taskId);
            }
        }
    }
}
