namespace Game.Managers.TaskManager.Signals
{
    /// <summary>
    /// Signal payload naming the task that received its first worker.
    /// </summary>
    public class TaskFirstWorkerAssignedSignal
    {
        public Task Task;
    }
}
