/*
 * Builds a fixed graph of eight waypoints for pathfinding tests. Each waypoint is a new GameObject
 * with a WayPoint component at a set position. The connections are listed in pairs and each pair
 * is linked in both directions. Waypoints 2 and 4 then get one blocker object each, and waypoint 7
 * stays unconnected.
 */
using System;
using Game.Managers.PathFinding;
using UnityEngine;

namespace Game.Tests.Utils
{
    public static class TestPathUtils
    {
        /// <summary>
        /// Creates test map with waypoints. Waypoints 2 and 4 are blocked.
        ///
        ///        6
        ///        |
        ///        2
        ///       / \
        /// 0 -- 1   4 -- 5
        ///       \ /
        ///        3
        ///
        ///                 7
        /// </summary>
        public static WayPoint[] GetTestWayPoints()
        {
            var wayPoints = new[]
            {
                CreateWayPoint(new Vector3(0, 0, 0), "0"),
                CreateWayPoint(new Vector3(1, 0, 0), "1"),
                CreateWayPoint(new Vector3(2, 1, 0), "2"),
                CreateWayPoint(new Vector3(2, -1, 0), "3"),
                CreateWayPoint(new Vector3(3, 0, 0), "4"),
                CreateWayPoint(new Vector3(4, 0, 0), "5"),
                CreateWayPoint(new Vector3(2, 2, 0), "6"),
                CreateWayPoint(new Vector3(10, 10, 0), "7"),
            };
            
            // The order of these calls sets the order of each waypoint's neighbour array, and
            // calling a pair twice would add duplicate entries.
            ConnectWayPoints(wayPoints[0], wayPoints[1]);
            ConnectWayPoints(wayPoints[1], wayPoints[2]);
            ConnectWayPoints(wayPoints[1], wayPoints[3]);
            ConnectWayPoints(wayPoints[3], wayPoints[4]);
            ConnectWayPoints(wayPoints[2], wayPoints[4]);
            ConnectWayPoints(wayPoints[4], wayPoints[5]);
            ConnectWayPoints(wayPoints[2], wayPoints[6]);

            BlockWayPoint(wayPoints[2]);
            BlockWayPoint(wayPoints[4]);
            
            return wayPoints;
        }

        // Block WayPoint by attaching any game object
        private static void BlockWayPoint(WayPoint wp)
        {
            // The array grows by one, so blocking twice attaches two objects; the array must not
            // be null, since its Length is read first.
            Array.Resize(ref wp.ConnectedGameObjects, wp.ConnectedGameObjects.Length + 1);
            // The blocker is an empty GameObject at the scene root.
            var blocker = new GameObject();
            wp.ConnectedGameObjects[wp.ConnectedGameObjects.Length - 1] = blocker;
        }

        private static void ConnectWayPoints(WayPoint wp1, WayPoint wp2)
        {
            // Both arrays grow by one so that each waypoint gets the other appended, which keeps
            // the links symmetric.
            Array.Resize(ref wp1.ConnectedWayPoints, wp1.ConnectedWayPoints.Length + 1);
            Array.Resize(ref wp2.ConnectedWayPoints, wp2.ConnectedWayPoints.Length + 1);
            wp1.ConnectedWayPoints[wp1.ConnectedWayPoints.Length - 1] = wp2;
            wp2.ConnectedWayPoints[wp2.ConnectedWayPoints.Length - 1] = wp1;
        }

        private static WayPoint CreateWayPoint(Vector3 position, string name)
        {
            // The object initializer sets the position before AddComponent, and the GameObject
            // gets the name passed in.
            return new GameObject(name) {transform = {position = position}}.AddComponent<WayPoint>();
        }
    }
}
