/*
 * Path target fixed at the position given at construction.
 */
using UnityEngine;

namespace Game.Managers.PathFinding
{
    class PathTargetVector3 : IPathTarget
    {
        private readonly Vector3 _target;

        public PathTargetVector3(Vector3 target)
        {
            _target = target;
        }


        public Vector3 GetPosition()
        {
            return _target;
        }
    }
}
