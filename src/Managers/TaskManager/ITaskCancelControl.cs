/*
 * Turns cancellation on or off through a single flag.
 */
namespace Game.Managers.TaskManager
{
    public interface ITaskCancelControl
    {
        void ToggleCancel(bool flag);
    }
}
