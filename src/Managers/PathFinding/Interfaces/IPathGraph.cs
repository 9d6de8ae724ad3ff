/*
 * Path-graph contract. It searches paths by waypoint index or by position, in plain and Full
 * forms, looks up waypoints by GameObject, position, index or worker, toggles GameObject
 * attachment, and checks a path against a home waypoint.
 */
using UnityEngine;

namespace Game.Managers.PathFinding.Interfaces {
    public interface IPathGraph {

        Path SearchPath(int from, int to);
        
        Path SearchPath(Vector3 from, Vector3 to);
        
        Path SearchPathFull(int from, int to);
        
        Path SearchPathFull(Vector3 from, Vector3 to);
        
        WayPoint GetWayPoint(GameObject go);
        
        WayPoint[] GetWayPoints(GameObject go);
        
        /// <summary>
        /// The GetWayPoint overloads resolve by argument type. A null literal binds to the
        /// GameObject overload, because int and Vector3 are value types.
        /// </summary>
        WayPoint GetWayPoint(Vector3 position);
        
        WayPoint GetWayPoint(int index);
        
        WayPoint GetMainWayPoint(Vector3 position);
        
        WayPoint GetWorkerWayPoint(GameObject worker);
        
        int GetWayPointIndex(GameObject go);
        
        int GetWayPointIndex(WayPoint wp);
        
        void ToggleGameObjectAttachment(WayPoint wp, GameObject go, bool flag);

        float AverageDistanceBetweenPoints { get; }

        bool IsPathOk(int wayPoint, int homeWayPoint);

    }
}
