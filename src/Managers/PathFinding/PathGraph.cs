/*
 * Turns the scene's waypoint components into an index-based graph and finds least-cost routes
 * through it. The constructor strips null links, converts each waypoint's neighbour list into
 * indices into _wayPoints, and measures a typical link length. Each search resets and fills the
 * shared _searchData costs from the start node, walks back from the end node to the start, and
 * reverses that walk into a Path. Waypoints carrying attached GameObjects cost 10000 extra to
 * enter and mark a route Blocked. Because the scratch arrays are shared fields, one search's
 * results are only valid until the next search begins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.PathFinding.Interfaces;
using Game.Managers.PathFinding.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.PathFinding
{
    public class PathGraph : IPathGraph
    {
        private readonly SignalBus _signalBus;
        private readonly WayPoint[] _wayPoints;
        /// <summary>
        /// Per-waypoint cost from the current search's start node; -1 means not reached.
        /// </summary>
        private readonly int[] _searchData;
        /// <summary>
        /// Waypoint indices collected from the end node back toward the start; only the first
        /// _pathCollectedLength entries are meaningful.
        /// </summary>
        private readonly int[] _pathCollectedTmp;
        /// <summary>
        /// _links[i][j] is the index in _wayPoints of the j-th neighbour of waypoint i.
        /// </summary>
        private readonly int[][] _links;
        private int _pathCollectedLength;

        public PathGraph(WayPoint[] wayPoints, SignalBus signalBus)
        {
            _wayPoints = wayPoints;
            _signalBus = signalBus;

            foreach (var wp in _wayPoints)
            {
                // Unity's overloaded == also treats destroyed objects as null, so destroyed links
                // are dropped too. The waypoint components themselves are modified.
                wp.ConnectedGameObjects = wp.ConnectedGameObjects.Where(x => x != null).ToArray();
                wp.ConnectedNotifyGameObjects = wp.ConnectedNotifyGameObjects.Where(x => x != null).ToArray();
                wp.ConnectedWayPoints = wp.ConnectedWayPoints.Where(x => x != null).ToArray();
            }

            _pathCollectedTmp = new int[_wayPoints.Length];
            _pathCollectedLength = 0;
            _links = new int[_wayPoints.Length][];
            _searchData = new int[_wayPoints.Length];

            for (int i = 0; i < _wayPoints.Length; i++)
            {
                if (_wayPoints[i].ConnectedWayPoints != null)
                {
                    _links[i] = new int[_wayPoints[i].ConnectedWayPoints.Length];
                    for (int j = 0; j < _wayPoints[i].ConnectedWayPoints.Length; j++)
                    {
                        var wp = _wayPoints[i].ConnectedWayPoints[j];
                        // Linear lookup for each link, so building the table is quadratic in the
                        // number of waypoints.
                        var wpId = Array.IndexOf(_wayPoints, wp);
                        _links[i][j] = wpId;
                    }
                }
                else
                {
                    _links[i] = new int[0];
                }
            }

            // Computed only once, so later attachment changes do not update it.
            SolutionAverageDistance();
        }

        public float AverageDistanceBetweenPoints { get; private set; }

        /// <summary>
        /// Runs the full search and returns false if the end is unreachable or any interior
        /// waypoint has attached objects. For a route start→mid→end where mid has one object, the
        /// result is false; objects on start or end are ignored.
        /// </summary>
        public bool IsPathOk(int start, int end)
        {
            ResetSearch();
            PrepareSearch(start);
            if (_searchData[end] < 0)
            {
                return false;
            }

            CollectPath(end);
            for (int i = 0; i < _pathCollectedLength; i++)
            {
                // _pathCollectedTmp is stored end-first, so excluding i == 0 and the last index
                // skips the end and start nodes.
                if (i > 0 && i < _pathCollectedLength - 1 && _wayPoints[_pathCollectedTmp[i]].GetGameObjectsCount() > 0)
                {
                    return false;
                }
            }

            return true;
        }

        public Path SearchPath(int start, int end)
        {
            ResetSearch();
            PrepareSearch(start);
            if (_searchData[end] < 0)
            {
                return new Path(Path.EPathStatus.NotFound, new WayPoint[0]);
            }

            CollectPath(end);

            return BuildPathResult();
        }

        /// <summary>
        /// Snaps each position to its nearest waypoint by 2D distance, ignoring z, then searches
        /// between those indices. With strict &lt;, the lowest index wins ties. NotFound comes from
        /// here only when there are no waypoints.
        /// </summary>
        public Path SearchPath(Vector3 start, Vector3 end)
        {
            float minStart = float.MaxValue;
            int minStartId = -1;
            float minEnd = float.MaxValue;
            int minEndId = -1;

            for (int i = 0; i < _wayPoints.Length; i++)
            {
                var d = Vector2.Distance(_wayPoints[i].transform.position, start);
                if (d < minStart)
                {
                    minStart = d;
                    minStartId = i;
                }

                d = Vector2.Distance(_wayPoints[i].transform.position, end);

                if (d < minEnd)
                {
                    minEnd = d;
                    minEndId = i;
                }
            }

            if (minStartId > -1 && minEndId > -1)
            {
                return SearchPath(minStartId, minEndId);
            }

            return new Path(Path.EPathStatus.NotFound, new WayPoint[0]);
        }

        /// <summary>
        /// Same snapping as SearchPath(Vector3, Vector3), but the result comes from the variant
        /// that also counts objects on the endpoints.
        /// </summary>
        public Path SearchPathFull(Vector3 start, Vector3 end)
        {
            float minStart = float.MaxValue;
            int minStartId = -1;
            float minEnd = float.MaxValue;
            int minEndId = -1;

            for (int i = 0; i < _wayPoints.Length; i++)
            {
                var d = Vector2.Distance(_wayPoints[i].transform.position, start);
                if (d < minStart)
                {
                    minStart = d;
                    minStartId = i;
                }

                d = Vector2.Distance(_wayPoints[i].transform.position, end);
                if (d < minEnd)
                {
                    minEnd = d;
                    minEndId = i;
                }
            }

            if (minStartId > -1 && minEndId > -1)
            {
                return SearchPathFull(minStartId, minEndId);
            }

            return new Path(Path.EPathStatus.NotFound, new WayPoint[0]);
        }

        /// <summary>
        /// Returns the first waypoint whose attached objects include gameObject, or null if none
        /// does.
        /// </summary>
        public WayPoint GetWayPoint(GameObject gameObject)
        {
            foreach (var wayPoint in _wayPoints)
            {
                foreach (var go in wayPoint.ConnectedGameObjects)
                {
                    if (go == gameObject)
                    {
                        return wayPoint;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for out-of-range indices instead of throwing.
        /// </summary>
        public WayPoint GetWayPoint(int index)
        {
            if (index > -1 && index < _wayPoints.Length)
            {
                return _wayPoints[index];
            }

            return null;
        }

        /// <summary>
        /// Collects every waypoint that has gameObject attached, in array order.
        /// </summary>
        public WayPoint[] GetWayPoints(GameObject gameObject)
        {
            var wayPoints = new List<WayPoint>();
            foreach (var wayPoint in _wayPoints)
            {
                foreach (var go in wayPoint.ConnectedGameObjects)
                {
                    if (go == gameObject)
                    {
                        wayPoints.Add(wayPoint);
                    }
                }
            }

            return wayPoints.ToArray();
        }

        /// <summary>
        /// Matches either a waypoint's own GameObject or one attached to it, and returns the first
        /// matching index, or -1.
        /// </summary>
        public int GetWayPointIndex(GameObject gameObject)
        {
            for (int index = 0; index < _wayPoints.Length; index++)
            {
                WayPoint wayPoint = _wayPoints[index];
                if (wayPoint.gameObject == gameObject)
                {
                    return index;
                }
                foreach (var go in wayPoint.ConnectedGameObjects)
                {
                    if (go == gameObject)
                    {
                        return index;
                    }
                }
            }

            return -1;
        }

        public int GetWayPointIndex(WayPoint wayPoint)
        {
            for (int index = 0; index < _wayPoints.Length; index++)
            {
                if (_wayPoints[index] == wayPoint)
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Nearest waypoint by 2D distance; null only when the graph is empty.
        /// </summary>
        public WayPoint GetWayPoint(Vector3 position)
        {
            float min = float.MaxValue;
            int mindex = -1;
            for (int i = 0; i < _wayPoints.Length; i++)
            {
                var dist = Vector2.Distance(_wayPoints[i].transform.position, position);
                if (dist < min)
                {
                    min = dist;
                    mindex = i;
                }
            }

            if (mindex > -1)
            {
                return _wayPoints[mindex];
            }

            return null;
        }

        /// <summary>
        /// Like GetWayPoint(Vector3) but skips Additional waypoints, so it returns null when every
        /// waypoint is Additional.
        /// </summary>
        public WayPoint GetMainWayPoint(Vector3 position)
        {
            float min = float.MaxValue;
            int mindex = -1;
            for (int i = 0; i < _wayPoints.Length; i++)
            {
                if (_wayPoints[i].Type == EWayPointType.Additional)
                {
                    continue;
                }

                var dist = Vector2.Distance(_wayPoints[i].transform.position, position);
                if (dist < min)
                {
                    min = dist;
                    mindex = i;
                }
            }

            if (mindex > -1)
            {
                return _wayPoints[mindex];
            }

            return null;
        }

        /// <summary>
        /// Nearest waypoint to the worker's position by 2D distance.
        /// </summary>
        public WayPoint GetWorkerWayPoint(GameObject worker)
        {
            float min = float.MaxValue;
            int mindex = -1;
            for (int i = 0; i < _wayPoints.Length; i++)
            {
                var dist = Vector2.Distance(_wayPoints[i].transform.position, worker.transform.position);
                if (dist < min)
                {
                    min = dist;
                    mindex = i;
                }
            }

            if (mindex > -1)
            {
                return _wayPoints[mindex];
            }

            return null;
        }

        /// <summary>
        /// Attaches go when flag is set and go is absent, and detaches it when flag is clear and go
        /// is present. PathChangedSignal fires only when the attachment actually changes.
        /// </summary>
        public void ToggleGameObjectAttachment(WayPoint wp, GameObject go, bool flag)
        {
            var attached = Array.IndexOf(wp.ConnectedGameObjects, go);
            // The non-short-circuit & gives the same result as && here because both operands are
            // plain bools.
            if (attached < 0 & flag)
            {
                wp.AddGameObjectLink(go);
                _signalBus.Fire(new PathChangedSignal());
            }

            if (attached > -1 && !flag)
            {
                wp.RemoveGameObjectLink(go);
                _signalBus.Fire(new PathChangedSignal());
            }
        }

        /// <summary>
        /// The route is reported Blocked if any waypoint on it, start and end included, has
        /// attached objects.
        /// </summary>
        public Path SearchPathFull(int start, int end)
        {
            ResetSearch();
            PrepareSearch(start);
            if (_searchData[end] < 0)
            {
                return new Path(Path.EPathStatus.NotFound, new WayPoint[0]);
            }

            CollectPath(end);

            return BuildPathResultFull();
        }

        /// <summary>
        /// Must run before each search, because FillRecursiveSearchData only lowers costs that are
        /// already set.
        /// </summary>
        private void ResetSearch()
        {
            _pathCollectedLength = 0;
            for (int i = 0; i < _searchData.Length; i++)
            {
                _searchData[i] = -1;
            }
        }

        /// <summary>
        /// Depth-first relaxation: a neighbour is revisited whenever a cheaper cost reaches it, so
        /// the final values are least costs from the start. A step costs 1, plus the rounded 3D
        /// distance, plus 10000 per object attached to the waypoint entered. For example, entering
        /// a waypoint 3 units away with one object from cost 0 gives 0 + 1 + 10000 + 3 = 10004.
        /// Every step costs at least 1, so the start stays at 0.
        /// </summary>
        void FillRecursiveSearchData(int wp, int data)
        {
            _searchData[wp] = data;
            foreach (var linked in _links[wp])
            {
                var dist = Mathf.RoundToInt(Vector3.Distance(_wayPoints[linked].transform.position, _wayPoints[wp].transform.position));
                var newData = data + 1 + _wayPoints[linked].GetGameObjectsCount() * 10000 + dist;
                if (_searchData[linked] < 0 || _searchData[linked] > newData)
                {
                    FillRecursiveSearchData(linked, newData);
                }
            }
        }

        private void PrepareSearch(int wp)
        {
            FillRecursiveSearchData(wp, 0);
        }

        /// <summary>
        /// Records end, then moves to the neighbour with the lowest cost strictly below the current
        /// one, and repeats. Costs strictly decrease along the walk, so no index repeats and at
        /// most _wayPoints.Length entries are written. The walk stops at a node with no cheaper
        /// neighbour, such as the start at cost 0. It only looks through the current node's own
        /// links.
        /// </summary>
        private void CollectPath(int end)
        {
            _pathCollectedLength++;
            _pathCollectedTmp[_pathCollectedLength - 1] = end;
            var t = _searchData[end];
            var imin = -1;
            foreach (var wp in _links[end])
            {
                if (_searchData[wp] < t)
                {
                    t = _searchData[wp];
                    imin = wp;
                }
            }

            if (imin > -1)
            {
                CollectPath(imin);
            }
        }

        /// <summary>
        /// Reverses the collected indices into start-to-end order. The Path is returned either way;
        /// it is marked Blocked when an interior waypoint has attached objects.
        /// </summary>
        private Path BuildPathResult()
        {
            var blocked = false;
            WayPoint[] collected = new WayPoint[_pathCollectedLength];
            for (int i = 0; i < _pathCollectedLength; i++)
            {
                collected[_pathCollectedLength - 1 - i] = _wayPoints[_pathCollectedTmp[i]];
                if (!blocked && i > 0 && i < _pathCollectedLength - 1 && _wayPoints[_pathCollectedTmp[i]].GetGameObjectsCount() > 0)
                {
                    blocked = true;
                }
            }

            return blocked ? new Path(Path.EPathStatus.Blocked, collected) : new Path(Path.EPathStatus.Ok, collected);
        }

        private Path BuildPathResultFull()
        {
            var blocked = false;
            WayPoint[] collected = new WayPoint[_pathCollectedLength];
            for (int i = 0; i < _pathCollectedLength; i++)
            {
                collected[_pathCollectedLength - 1 - i] = _wayPoints[_pathCollectedTmp[i]];
                if (!blocked && _wayPoints[_pathCollectedTmp[i]].GetGameObjectsCount() > 0)
                {
                    blocked = true;
                }
            }

            return blocked ? new Path(Path.EPathStatus.Blocked, collected) : new Path(Path.EPathStatus.Ok, collected);
        }

        /// <summary>
        /// Averages link lengths while skipping outliers. sum and count start at 1 as a sentinel,
        /// and both are taken back off at the end. The first link is always accepted; later links
        /// count only if shorter than 1.5 times the running average. For links 2, 2, 10: the first
        /// gives sum 3, count 2; the second passes (2 &lt; 3), giving 5 and 3; 10 fails (10 &lt; 3
        /// is false). The result is 4 / 2 = 2. With no links at all, the result is 0 / 0, which is
        /// NaN.
        /// </summary>
        private void SolutionAverageDistance()
        {
            float sum = 1;
            var count = 1;
            foreach (var p1 in _wayPoints)
            {
                foreach (var p2 in p1.ConnectedWayPoints)
                {
                    var dist = Vector2.Distance(p1.transform.position, p2.transform.position);
                    if (count == 1 || dist < (sum - 1) / (count - 1) * 1.5f)
                    {
                        sum += dist;
                        count++;
                    }
                }
            }

            sum--;
            count--;
            AverageDistanceBetweenPoints = sum / count;
        }
    }
}
