using Game.Entities;

namespace Game.Managers.TaskManager.Signals
{
    /// <summary>
    /// Signal payload with the target and stacks of a task refused for lack of resources.
    /// </summary>
    public class TaskCreationFailedNotEnoughResourcesSignal
    {
        public ITaskTarget TaskTarget;
        public ResourceStack[] Stacks;
    }
}
