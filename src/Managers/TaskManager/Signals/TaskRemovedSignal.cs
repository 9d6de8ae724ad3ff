namespace Game.Managers.TaskManager.Signals
{
    /// <summary>
    /// Signal payload naming the task that was removed.
    /// </summary>
    public class TaskRemovedSignal
    {
        public Task Task;
    }
}
