/*
 * Serializable waypoint kinds: Main or Additional.
 */
using System;

namespace Game.Managers.PathFinding {
    [Serializable]
    public enum EWayPointType {
        Main,
        Additional
    }
}
