/*
 * Task lifecycle states, implicitly numbered 0 to 6, so Pending is the default.
 */
namespace Game.Managers.TaskManager
{
    public enum ETaskStatus
    {
        Pending,
        Preparing,
        WaitingOthers,
        Running,
        Finished,
        Cancelled,
        WaitingCancel
    }
}
