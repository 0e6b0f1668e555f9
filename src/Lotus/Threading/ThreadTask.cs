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
        public ThreadTaskDelegate Task;
        public TaskFinishedDelegate Finished;
        public int TaskId;

        public ThreadTask(ThreadTaskDelegate task)
        {
            Task = task;
        }

        public ThreadTask(ThreadTaskDelegate task, TaskFinishedDelegate finished, int taskId)
        {
            Task = task;
            Finished = finished;
            TaskId = taskId;
        }

        public void Run()
        {
            Task();
            if (Finished != null)
            {
                Finished(TaskId);
            }
        }
    }
}
