using Game.Managers.PathFinding;

namespace Game.Managers.TaskManager.Signals
{
    /// <summary>
    /// Signal payload with the target and the blocked path of a task that was refused.
    /// </summary>
    public class TaskCreationFailedPathBlockedSignal
    {
        public ITaskTarget TaskTarget;
        public Path Path;
    }
}
