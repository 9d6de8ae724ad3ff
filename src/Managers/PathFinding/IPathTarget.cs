/*
 * Internal contract returning a Vector3 position, visible only within its assembly.
 */
using UnityEngine;

namespace Game.Managers.PathFinding {
    internal interface IPathTarget {
        Vector3 GetPosition ();
    }
}
