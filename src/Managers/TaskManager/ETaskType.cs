/*
 * Whether a task runs synchronously or asynchronously; Sync is the default value.
 */
namespace Game.Managers.TaskManager
{
    public enum ETaskType
    {
        Sync,
        Async
    }
}
