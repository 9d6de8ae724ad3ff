/*
 * Moves toward a target WayPoint and completes the movement at a WayPoint.
 */
using Game.Managers.PathFinding;

namespace Game.Entities.Interactable.Interfaces {
    public interface IMovementProvider {
        void GoToPoint(WayPoint target);
        void CompleteMoving(WayPoint wayPoint);

    }
}
