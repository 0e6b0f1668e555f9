/*
 * Callback signature that receives the id of a finished task.
 */
namespace Lotus.Threading
{
    public delegate void TaskFinishedDelegate(int taskId);
}
