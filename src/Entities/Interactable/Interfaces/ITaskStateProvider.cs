/*
 * Task settings: whether all workers go at once, the cancel type, and whether the path to the
 * target is checked.
 */
using Game.Managers.CancelManager;

namespace Game.Entities.Interactable.Interfaces {
    public interface ITaskStateProvider {
        bool IsAllWorkersAtOnce();

        ECancelCommandType GetCancelType();

        bool IsCheckPathToTarget();
    }
}
