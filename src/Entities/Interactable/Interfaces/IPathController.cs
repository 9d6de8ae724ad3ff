/*
 * Attaches to and detaches from the path, checks a WayPoint, and lists WayPoints.
 */
using Game.Managers.PathFinding;

namespace Game.Entities.Interactable.Interfaces {
    public interface IPathController {
        void AttachToPath();

        void DetachFromPath();

        bool CheckWayPoint(WayPoint point);

        WayPoint[] GetWayPoints();

    }
}
