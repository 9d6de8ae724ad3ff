/*
 * Reports a deadlock: the missing resource type, the level number and the blocked target.
 */
using Game.Entities.Enums;
using Game.Managers.TaskManager;

namespace Game.Managers.DeadlockManager.Signals
{
    public class DeadlockSignal
    {
        public EResourceType ResourceType;
        public int Level;
        public ITaskTarget DeadlockTarget;
    }
}
