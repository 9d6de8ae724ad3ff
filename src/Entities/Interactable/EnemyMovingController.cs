/*
 * Drives a moving enemy: path moves and scare queries go to the current state, and reaching a
 * waypoint advances to the next state. The controller keeps the current waypoint itself, detaching
 * from the path before a move and attaching again at the new target. The
 * FinalAnimationStateController base handles the fade-out and clears _isAlive when the last state
 * is reached.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Entities.Settings;
using Game.Helpers;
using Game.Managers.PathFinding;

namespace Game.Entities.Interactable
{
    public class EnemyMovingController : FinalAnimationStateController, IMovementProvider, IScaryProvider, ISpawnProvider
    {
        public bool IsAlive()
        {
            return _isAlive;
        }

        public void Spawn()
        {
        }

        public UnityEngine.Vector3 GetPosition()
        {
            return (CurrentState as ISpawnProvider)?.GetPosition() ?? transform.position;
        }

        public void GoToPoint(WayPoint target)
        {
            DetachFromPath();
            (CurrentState as IMovementProvider)?.GoToPoint(target);
            _wayPoint = target;
            AttachToPath();
        }

        public override void Initialize()
        {
            base.Initialize();
            
            _wayPoint = null;
        }

        public void CompleteMoving(WayPoint wayPoint)
        {
            // ReinitPosition runs on every BaseState, not only the current one, before the move
            // completes and the state advances.
            States.ForEach(x =>
            {
                (x as BaseState)?.ReinitPosition();
            });
            
            (CurrentState as IMovementProvider)?.CompleteMoving(wayPoint);
            _wayPoint = wayPoint;
            NextState();
        }

        public UnityEngine.Vector3 GetScaryPosition()
        {
            return (CurrentState as IScaryProvider)?.GetScaryPosition() ?? transform.position;
        }

        public float GetScaryRadius()
        {
            return (CurrentState as IScaryProvider)?.GetScaryRadius() ?? 1;
        }

        public ScarySettings GetScarySettings()
        {
            return (CurrentState as IScaryProvider)?.GetScarySettings();
        }

        /// <summary>
        /// Scariness depends only on whether the current state implements IScaryProvider; the
        /// fallbacks above (own position, radius 1, null settings) cover the other states.
        /// </summary>
        public bool IsScary()
        {
            return CurrentState is IScaryProvider;
        }
    }
}
