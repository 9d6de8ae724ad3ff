/*
 * Path target that follows a GameObject's live position and falls back to the origin once the
 * object is null or destroyed.
 */
using UnityEngine;

namespace Game.Managers.PathFinding
{
    class PathTargetGameObject : IPathTarget
    {
        private readonly GameObject _target;

        public PathTargetGameObject(GameObject target)
        {
            _target = target;
        }

        public Vector3 GetPosition()
        {
            return _target != null ? _target.transform.position : Vector3.zero;
        }
    }
}
