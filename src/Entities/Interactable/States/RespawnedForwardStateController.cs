/*
 * Unit controller that passes spawn and movement calls to its current state when that state
 * implements the matching interface, with fallbacks otherwise. GoToPoint teleports the unit onto a
 * waypoint, and CompleteMoving records the waypoint reached and advances the state.
 */
using Game.Entities.Interactable.Handlers;
using Game.Entities.Interactable.Interfaces;
using Game.Helpers;
using Game.Managers.PathFinding;
using UnityEngine;

namespace Game.Entities.Interactable.States
{
    public class RespawnedForwardStateController: ForwardStateController, ISpawnProvider, IMovementProvider
    {
        public bool IsAlive()
        {
            return (CurrentState as ISpawnProvider)?.IsAlive() ?? false;
        }

        public void Spawn()
        {
            _alignManager.Realign(this);
            (CurrentState as ISpawnProvider)?.Spawn();
        }

        public Vector3 GetPosition()
        {
            return (CurrentState as ISpawnProvider)?.GetPosition() ?? transform.position;
        }

        public void GoToPoint(WayPoint target)
        {
            // Detach runs while _wayPoint still holds the old point, and Attach runs after it
            // holds the target; each BaseState re-reads its position in between.
            DetachFromPath();
            GetTransform().position = target.transform.position;
            _wayPoint = target;
            States.ForEach(x => (x as BaseState)?.ReinitPosition());
            AttachToPath();
        }
        
        /// <summary>
        /// Keeps the waypoint that GoToPoint may already have set (a spawner moves the unit before
        /// its context initializes it), so the unit detaches from it once cleared.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        public void CompleteMoving(WayPoint wayPoint)
        {
            States.ForEach(x => (x as BaseState)?.ReinitPosition());
            (CurrentState as IMovementProvider)?.CompleteMoving(wayPoint);
            _wayPoint = wayPoint;
            NextState();
        }
        
    }
}
