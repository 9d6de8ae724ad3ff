/*
 * Moves an enemy along a path found on the injected path graph, and exposes a scary area around
 * it. Construct builds a PathSeeker around the transform of the injected movement provider.
 * GoToPoint gives the seeker a target, and Tick steps the transform toward each waypoint in turn,
 * reporting to the movement provider when none remain.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Settings;
using Game.Managers.AlignManager;
using Game.Managers.PathFinding;
using Game.Managers.PathFinding.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States
{
    public class EnemyMovingState : BaseState, IMovementProvider, IScaryProvider
    {
        public float Speed = 1.0f;
        public ScarySettings ScarySettings;
        private IPathGraph _pathGraph;
        private PathSeeker _pathSeeker;
        private Transform _transform;
        private IMovementProvider _movementProvider;
        private Path _path;
        /// <summary>
        /// Distance, measured in XY only, at which a waypoint counts as reached.
        /// </summary>
        private float _epsilon = 0.01f;
        private WayPoint _latestWayPoint;

        [Inject]
        public void Construct(IPathGraph pathGraph, IMovementProvider movementProvider)
        {
            _pathGraph = pathGraph;
            _movementProvider = movementProvider;
            // The transform is taken from the movement provider when it is an IAlignableEntity;
            // otherwise it stays null.
            _transform = (_movementProvider as IAlignableEntity)?.GetTransform();
            _pathSeeker = new PathSeeker(_pathGraph, _transform);
        }

        public override void Tick()
        {
            base.Tick();
            var currentWayPoint = _pathSeeker.GetCurrentWayPoint();
            if (currentWayPoint != null)
            {
                _latestWayPoint = currentWayPoint;
                // Reaching is checked before and after the step, so a reached waypoint is
                // completed at once and the next one is used.
                if (Vector2.Distance(currentWayPoint.transform.position, _transform.position) < _epsilon)
                {
                    _pathSeeker.CompleteWayPoint();
                    currentWayPoint = _pathSeeker.GetCurrentWayPoint();
                }

                if (currentWayPoint != null)
                {
                    var currentPose = _transform.position;
                    Vector3 rawPose = currentWayPoint.transform.position;
                    // Moves at most Speed * deltaTime in XY and keeps z. Example: Speed 1 at 60
                    // frames per second moves about 0.017 units per frame.
                    Vector3 nextPose = Vector2.MoveTowards(currentPose, rawPose, Speed * Time.deltaTime);
                    nextPose.z = currentPose.z;
                    _transform.position = nextPose;
                    
                    if (Vector2.Distance(currentWayPoint.transform.position, _transform.position) < _epsilon)
                    {
                        _pathSeeker.CompleteWayPoint();
                    }
                }
            }
            else
            {
                // With no waypoint left, this call repeats on every Tick and passes the last
                // waypoint seen.
                _movementProvider.CompleteMoving(_latestWayPoint);
            }
        }

        public override bool IsShowingHint()
        {
            return false;
        }

        public override bool IsShowingOutline()
        {
            return false;
        }

        /// <summary>
        /// This empty Enter skips the base setup.
        /// </summary>
        public override void Enter()
        {
        }

        public void GoToPoint(WayPoint target)
        {
            _pathSeeker.SetTarget(target.gameObject.transform.position, true);
        }

        public void CompleteMoving(WayPoint wayPoint)
        {
            _pathSeeker.Reset();
        }

        public Vector3 GetScaryPosition()
        {
            // The scary area's centre is the object position plus the configured offset, and its
            // radius is ScarySettings.Size.
            return transform.position + GetScarySettings().Position;
        }

        public float GetScaryRadius()
        {
            return GetScarySettings().Size;
        }

        public ScarySettings GetScarySettings()
        {
            return ScarySettings;
        }

        public bool IsScary()
        {
            return true;
        }
    }
}
