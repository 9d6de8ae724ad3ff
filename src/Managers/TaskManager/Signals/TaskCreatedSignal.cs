/*
 * Signal payload naming the task that was just created.
 */
namespace Game.Managers.TaskManager.Signals
{
    public class TaskCreatedSignal
    {
        public Task Task;
    }
}
