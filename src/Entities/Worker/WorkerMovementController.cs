/*
 * Moves the worker along the path from PathSeeker, one Tick per frame, stepping toward the current
 * waypoint in 2D while keeping z. A waypoint closer than epsilon is completed, and the waypoint's
 * Teleporting hook receives the facade. MoveTo only sets the PathSeeker target; IsMoving and
 * GetMoveVector read its current waypoint. Speed is the injected base times the speed, teleport
 * and totem multipliers, each of which starts at 1.
 */
using Game.Entities.Worker.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.PathFinding;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker
{
    public class WorkerMovementController : ITickable, IAIMovementController, ITotemEffectProvider
    {
        [Inject(Id = "Epsilon")] private readonly float _epsilon;
        private readonly GameManager _gameManager;
        private readonly GamePauseManager _gamePauseManager;
        private readonly PathSeeker _pathSeeker;
        [Inject(Id = "Speed")] private readonly float _speed;
        private readonly Transform _transform;
        private WayPoint _latestWayPoint;
        private readonly WorkerFacade _workerFacade;

        private float _speedMultiplier = 1f;
        private float _teleportMultiplier = 1f;
        private float _totemMultiplier = 1f;

        public WorkerMovementController(PathSeeker pathSeeker, Transform transform, GamePauseManager gamePauseManager, GameManager gameManager, WorkerFacade workerFacade)
        {
            _pathSeeker = pathSeeker;
            _transform = transform;
            _gamePauseManager = gamePauseManager;
            _gameManager = gameManager;
            _workerFacade = workerFacade;
        }

        public void MoveTo(GameObject gameObject, bool inclusive = false)
        {
            _pathSeeker.SetTarget(gameObject, inclusive);
        }

        public void MoveTo(Vector3 target, bool inclusive = false)
        {
            _pathSeeker.SetTarget(target, inclusive);
        }

        public bool IsMoving()
        {
            return _pathSeeker.GetCurrentWayPoint() != null;
        }

        public void SetTotemMultiplier(float multiplier)
        {
            _totemMultiplier = multiplier;
        }

        public void SetSpeedMultiplier(float multiplier)
        {
            _speedMultiplier = multiplier;
        }

        public void SetTeleportMultiplier(float multiplier)
        {
            _teleportMultiplier = multiplier;
        }

        public void Reset()
        {
            _pathSeeker.Reset();
        }

        public void Tick()
        {
            // Movement stops while paused, except in the Victory state, where workers keep
            // walking.
            if (_gamePauseManager.IsPaused() && _gameManager.GetCurrentState() != GameState.Victory) return;

            var wayPoint = _pathSeeker.GetCurrentWayPoint();
            if (wayPoint == null) return;

            // Remembers the last non-null waypoint, so GetLatestWayPoint still answers after the
            // path ends.
            _latestWayPoint = wayPoint;

            // An arrival check before stepping completes the reached waypoint and calls
            // Teleporting on the next one in the same frame.
            if (Vector2.Distance(wayPoint.transform.position, _transform.position) < _epsilon)
            {
                _pathSeeker.CompleteWayPoint();
                wayPoint = _pathSeeker.GetCurrentWayPoint();
                wayPoint?.Teleporting(_workerFacade);
            }

            if (wayPoint != null)
            {
                var cachedPosition = _transform.position;
                var targetPosition = wayPoint.transform.position;
                // Step length is the speed times all multipliers times the frame time: speed 1,
                // speed multiplier 2, others 1 and a frame of 0.02 s give a 0.04-unit step;
                // MoveTowards never overshoots the target.
                var pos = (Vector3) Vector2.MoveTowards(cachedPosition,
                    targetPosition,
                    _speed * _speedMultiplier * _teleportMultiplier * _totemMultiplier * Time.deltaTime);
                // MoveTowards works in 2D, so the original z is put back to keep depth.
                pos.z = cachedPosition.z;
                _transform.position = pos;
                // After the step, Teleporting runs before completion, on the waypoint just
                // reached; with epsilon 0.2, a remaining distance of 0.15 completes it in this
                // frame.
                if (Vector2.Distance(wayPoint.transform.position, _transform.position) < _epsilon)
                {
                    wayPoint?.Teleporting(_workerFacade);
                    _pathSeeker.CompleteWayPoint();
                }
            }
        }

        //IAIMovementController
        public Vector2 GetMoveVector()
        {
            if (IsMoving())
            {
                var wayPoint = _pathSeeker.GetCurrentWayPoint();
                if (wayPoint != null)
                {
                    var currentPosition = _transform.position;
                    // Unit direction toward the current waypoint; when the worker is exactly on
                    // the waypoint, normalization yields zero.
                    return ((Vector2) (wayPoint.transform.position - currentPosition)).normalized;
                }
            }

            // Returns zero when no waypoint is pending.
            return Vector2.zero;
        }

        public WayPoint GetLatestWayPoint()
        {
            return _latestWayPoint;
        }

        public float GetSpeed()
        {
            // Returns the injected base speed without any multipliers.
            return _speed;
        }

        public float GetEpsilon()
        {
            return _epsilon;
        }
    }
}
