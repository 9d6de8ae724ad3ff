/*
 * Holds one traveller's current route over the path graph. SetTarget searches from the last
 * reached waypoint, or else from the waypoint nearest the transform, and rewinds _index. The
 * caller then reads GetCurrentWayPoint and calls CompleteWayPoint as each waypoint is reached.
 * Reset keeps the current waypoint so that the next search starts there.
 */
using Game.Managers.PathFinding.Interfaces;
using UnityEngine;

namespace Game.Managers.PathFinding
{
    public class PathSeeker
    {
        /// <summary>
        /// Position within _path.WayPoints; advanced only by CompleteWayPoint.
        /// </summary>
        private int _index;
        private Path _path;
        private IPathTarget _target;
        private readonly IPathGraph _pathGraph;
        private readonly Transform _transform;
        /// <summary>
        /// Set by Reset; when non-null it replaces the transform's position as the search start.
        /// </summary>
        private WayPoint _lastWayPoint;

        public PathSeeker(IPathGraph pathGraph, Transform transform)
        {
            _pathGraph = pathGraph;
            _transform = transform;
        }

        public void SetTarget(GameObject target, bool inclusive)
        {
            _target = new PathTargetGameObject(target);
            // Prefers a waypoint the target is attached to, and otherwise uses the waypoint
            // nearest the target.
            var targetWp = _pathGraph.GetWayPoint(target) ?? _pathGraph.GetWayPoint(target.transform.position);
            var startWp = _lastWayPoint != null ? _lastWayPoint : _pathGraph.GetWayPoint(_transform.position);

            // Indices are looked up through each waypoint's own GameObject, which
            // GetWayPointIndex(GameObject) matches directly. A NotFound result is stored like any
            // other path.
            _path = _pathGraph.SearchPath(_pathGraph.GetWayPointIndex(startWp.gameObject), _pathGraph.GetWayPointIndex(targetWp.gameObject));
            // When not inclusive, the path is trimmed with RemoveLatest before use.
            if (!inclusive)
            {
                _path.RemoveLatest();
            }

            _index = 0;
        }

        public void SetTarget(Vector3 target, bool inclusive)
        {
            _target = new PathTargetVector3(target);
            var startPos = _lastWayPoint != null ? _lastWayPoint.transform.position : _transform.position;

            // The graph snaps both positions to their nearest waypoints.
            _path = _pathGraph.SearchPath(startPos, _target.GetPosition());
            if (!inclusive)
            {
                _path.RemoveLatest();
            }

            _index = 0;
        }

        public void Reset()
        {
            // Must read the current waypoint before _path is cleared. If the route was already
            // finished, this stores null and the next search starts from the transform.
            _lastWayPoint = GetCurrentWayPoint();
            _target = null;
            _path = null;
            _index = 0;
        }

        public WayPoint GetCurrentWayPoint()
        {
            if (_path == null)
            {
                return null;
            }

            // Once CompleteWayPoint has moved past the last entry, this returns null.
            if (_index < _path.WayPoints.Length)
            {
                return _path.WayPoints[_index];
            }

            return null;
        }

        /// <summary>
        /// Ignores the route and returns the waypoint nearest the transform right now.
        /// </summary>
        public WayPoint GetWayPoint()
        {
            return _pathGraph.GetWayPoint(_transform.position);
        }

        /// <summary>
        /// Has no bounds check; past the end, GetCurrentWayPoint returns null.
        /// </summary>
        public void CompleteWayPoint()
        {
            _index++;
        }
    }
}
