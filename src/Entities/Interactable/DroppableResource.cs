/*
 * Exposes a spawnable resource whose position comes from the current state when that state
 * provides one. The automatic waypoint search is suppressed until LastFindWayPoint runs the base
 * search, initialises and attaches to the path.
 */
using Game.Entities.Interactable.Interfaces;
using UnityEngine;

namespace Game.Entities.Interactable
{
    public class DroppableResource : ForwardStateController, ISpawnProvider
    {
        public bool IsAlive()
        {
            return _isAlive;
        }

        public void Spawn()
        {
        }

        public Vector3 GetPosition()
        {
            return (CurrentState as ISpawnProvider)?.GetPosition() ?? gameObject.transform.position;
        }

        protected override void FindWayPoint()
        {
        }

        public void LastFindWayPoint()
        {
            base.FindWayPoint();
            Initialize();
            AttachToPath();
        }
    }
}
