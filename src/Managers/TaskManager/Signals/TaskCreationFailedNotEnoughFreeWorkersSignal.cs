using Game.Entities.Enums;
using Game.Managers.PathFinding;

namespace Game.Managers.TaskManager.Signals
{
    /// <summary>
    /// Signal payload for a task refused for lack of free workers of the given type.
    /// </summary>
    public class TaskCreationFailedNotEnoughFreeWorkersSignal
    {
        public ITaskTarget TaskTarget;
        public EWorkerType WorkerType;
    }
}
