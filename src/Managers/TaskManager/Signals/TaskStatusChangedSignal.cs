using Game.Managers.TaskManager.Signals;

namespace Game.Managers.TaskManager.Signals
{
    /// <summary>
    /// Signal payload pairing a task with its new status.
    /// </summary>
    public class TaskStatusChangedSignal
    {
        public Task Task;
        public ETaskStatus ETaskStatus;
    }
}
