/*
 * Represents a route as parallel arrays of WayPoint objects and the positions they had when the
 * path was built. It turns that route into evenly spaced points for movement. Both stepping
 * methods walk backwards from the last index to index 0. They advance a fixed distance per step
 * with Vector3.MoveTowards and measure distances in the XY plane only. One walks the whole route
 * and the other stops at the first occupied waypoint. Length, CountBlockedPoints and OnPath let
 * callers compare routes, and RemoveLatest trims both arrays together so their indices stay
 * matched.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Helpers;
using UnityEngine;

namespace Game.Managers.PathFinding
{
    public class Path
    {
        public EPathStatus PathStatus;

        /// <summary>
        ///     PathStatus as enum
        /// </summary>
        public enum EPathStatus
        {
            Ok,
            NotFound,
            Blocked
        }

        /// <summary>
        /// Positions copied from WayPoints in the constructor, with index i matching WayPoints[i];
        /// moving a waypoint later does not change them.
        /// </summary>
        public Vector3[] Vector3Points;

        public WayPoint[] WayPoints;

        public Path(EPathStatus status, WayPoint[] wayPoints)
        {
            PathStatus = status;
            WayPoints = wayPoints;
            Vector3Points = new Vector3[wayPoints.Length];
            for (var i = 0; i < Vector3Points.Length; i++)
            {
                Vector3Points[i] = wayPoints[i].transform.position;
            }
        }

        /// <summary>
        /// Drops the final element of both arrays, which is the point the stepped walks start from;
        /// an empty path is left as is.
        /// </summary>
        public void RemoveLatest()
        {
            if (WayPoints.Length == 0) return;
            System.Array.Resize(ref WayPoints, WayPoints.Length - 1);
            System.Array.Resize(ref Vector3Points, Vector3Points.Length - 1);
        }

        /// <summary>
        ///     Returns path as full  Vector3[]
        /// </summary>
        /// <param name="step">step</param>
        /// <returns>Returns path as full  Vector3[]</returns>
        public Vector3[] GetSteppedPathFull(float step)
        {
            // Teleport waypoints are counted up front, and a point is only emitted while the
            // remaining count is a multiple of 6; with no teleports every step is kept.
            var countPortal = 0;
            WayPoints.ForEach(x =>
            {
                if (x.IsTeleport()) countPortal++;
            });

            if (Vector3Points.Length == 0)
            {
                return new Vector3[] { };
            }

            var steps = new List<Vector3>();
            // The walk starts at the last point and heads toward index 0, so the result is in
            // reverse array order. Example with no teleports, points at x = 0, 1 and 2.5, and step
            // 1: it emits 2.5 and moves to 1.5, emits 1.5, passes point 1, moves to 0.5, emits
            // 0.5, then passes point 0 and stops.
            var nextPoint = Vector3Points.Length - 1;
            var prev = -1;
            var currentStep = Vector3Points[nextPoint];
            while (nextPoint > 0)
            {
                if (countPortal % 6 == 0)
                {
                    steps.Add(currentStep);
                }

                // Passes every waypoint closer than one step, so the next move aims at a point at
                // least a step away; prev keeps a teleport index from lowering the count twice.
                while (nextPoint > 0 && Vector2.Distance(currentStep, Vector3Points[nextPoint - 1]) < step)
                {
                    if (WayPoints[nextPoint].IsTeleport() && prev != nextPoint)
                    {
                        prev = nextPoint;
                        countPortal--;
                    }

                    nextPoint--;
                }

                if (nextPoint > 0)
                {
                    currentStep = Vector3.MoveTowards(currentStep, Vector3Points[nextPoint - 1], step);
                }

                if (WayPoints[nextPoint].IsTeleport() && prev != nextPoint)
                {
                    prev = nextPoint;
                    countPortal--;
                }
            }

            return steps.ToArray();
        }

        /// <summary>
        ///     Returns path as  Vector3[] by steps to blocker
        /// </summary>
        /// <param name="step">step</param>
        /// <returns>Returns path as  Vector3[] by steps</returns>
        public Vector3[] GetSteppedPathToBlocker(float step)
        {
            var countPortal = 0;
            WayPoints.ForEach(x =>
            {
                if (x.IsTeleport()) countPortal++;
            });

            if (Vector3Points.Length == 0)
            {
                return new Vector3[] { };
            }

            var steps = new List<Vector3>();
            var nextPoint = Vector3Points.Length - 1;
            var prev = -1;
            var currentStep = Vector3Points[nextPoint];
            while (nextPoint > 0)
            {
                // Stops before any waypoint with objects on it, except the final two array entries
                // where the walk begins.
                if (nextPoint < WayPoints.Length - 2 && WayPoints[nextPoint].GetGameObjectsCount() > 0)
                {
                    break;
                }

                if (countPortal % 6 == 0)
                {
                    steps.Add(currentStep);
                }

                // Unlike GetSteppedPathFull, at most one waypoint is passed per iteration, so each
                // index reached is tested for a blocker at the top of the next iteration.
                if (Vector2.Distance(currentStep, Vector3Points[nextPoint - 1]) < step)
                {
                    nextPoint--;
                }

                if (nextPoint > 0)
                {
                    currentStep = Vector3.MoveTowards(currentStep, Vector3Points[nextPoint - 1], step);
                }

                if (WayPoints[nextPoint].IsTeleport() && prev != nextPoint)
                {
                    prev = nextPoint;
                    countPortal--;
                }
            }

            return steps.ToArray();
        }

        /// <summary>
        ///     Returns lenght of path
        /// </summary>
        /// <returns>Returns lenght of path</returns>
        public float Length()
        {
            // Sums XY distances between neighbours. A single point gives 0, but an empty path, or
            // one whose points all coincide, gives float.MaxValue, so it ranks as longest in
            // comparisons.
            var result = 0f;
            if (Vector3Points.Length == 1)
            {
                return result;
            }

            for (var i = 0; i < Vector3Points.Length - 1; i++)
            {
                result += Vector2.Distance(Vector3Points[i], Vector3Points[i + 1]);
            }

            if (result <= 0)
            {
                return float.MaxValue;
            }

            return result;
        }

        /// <summary>
        ///     Returns count of <see cref="WayPoint" /> on path who are blocked
        /// </summary>
        /// <returns>Returns count of <see cref="WayPoint" /></returns>
        public int CountBlockedPoints()
        {
            // Uses the same occupancy test as the blocker check in GetSteppedPathToBlocker.
            var result = 0;
            WayPoints.ForEach(y => result += y.GetGameObjectsCount() > 0 ? 1 : 0);
            return result;
        }

        /// <summary>
        ///     Returns is <see cref="WayPoint" /> on <see cref="Path" />
        /// </summary>
        /// <param name="point"><see cref="WayPoint" /></param>
        /// <returns>Returns is <see cref="WayPoint" /> on path?</returns>
        public bool OnPath(WayPoint point)
        {
            return WayPoints.Contains(point);
        }
    }
}
