/*
 * Adds a freeze cycle to a forward state object on a waypoint: frozen, the current state is shown
 * and attached to the path; thawed, it is hidden and detached. While OnPathChanged has set the
 * path flag and the waypoint has connected objects, a FreezingTime countdown refreezes it.
 * Completing a ManyTapState thaws it and restarts the countdown, and a waypoint with no connected
 * objects advances to the next state.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Managers.BuildingManager;

namespace Game.Entities.Interactable
{
    public class IceForwardStateController : ForwardStateController
    {
        private float _timeout;
        private bool _isThreePointBlockedBefore;

        public bool IsFrozenOnStart;
        public float FreezingTime;
        public bool IsCooldown = true;

        [Zenject.Inject]
        private BuildingManager _buildingManager;

        public override void Initialize()
        {
            base.Initialize();

            if (CurrentState is ManyTapState state)
            {
                state.SetCooldown(IsCooldown);
            }
            
            // A positive FreezingTime starts the object thawed; with IsFrozenOnStart, the zero
            // timeout below skips the countdown and Frost runs at once.
            if (FreezingTime > 0)
            {
                CurrentState.GetGameObject().SetActive(false);
                DetachFromPath();
            }

            _timeout = IsFrozenOnStart ? 0 : FreezingTime;

            if (IsFrozenOnStart)
            {
                Frost();
            }
            
            _aviabilityHandler.SetCheckPathOnWayPoint(true);
            _signalBus?.Subscribe<Managers.PathFinding.Signals.PathChangedSignal>(OnPathChanged);
        }

        protected override void Start()
        {
            base.Start();
            
            OnPathChanged();
        }

        protected override void Update()
        {
            base.Update();
            
            if (_gamePauseManager?.IsPaused() ?? false)
            {
                return;
            }
            
            // Once frozen, the timeout is at or below zero, so this branch stays off until Unfrost
            // resets it to FreezingTime.
            if (_isThreePointBlockedBefore && _wayPoint.ConnectedGameObjects.Length > 0 && _timeout > 0)
            {
                _timeout -= UnityEngine.Time.deltaTime;

                if (_timeout < 0)
                {
                    Frost();
                }
            }
            else if (_wayPoint.ConnectedGameObjects.Length == 0)
            {
                NextState();
            }
            else if (CurrentState is ManyTapState state && state.IsCompleted())
            {
                Unfrost();
            }
        }

        private void Frost()
        {
            // Freezing waits while the first connected object's current state is interacting.
            // Adding 2 s turns, for example, -0.02 into 1.98, so the countdown in Update runs
            // again.
            if (_wayPoint.ConnectedGameObjects.Length != 0 &&
                (_wayPoint.ConnectedGameObjects[0].GetComponent<StateController>().CurrentState as BaseState)?.IsInteractaion() == true)
            {
                _timeout += 2f;
                return;
            }
            
            CurrentState.GetGameObject().SetActive(true);
            AttachToPath();
            _signalBus?.Fire(new Signals.FrozenStateChangedSignal { Flag = true, Point = _wayPoint});
        }

        private void Unfrost()
        {
            (CurrentState as ManyTapState)?.ResetState();
            CurrentState.GetGameObject().SetActive(false);
            DetachFromPath();
            _signalBus?.Fire(new Signals.FrozenStateChangedSignal { Flag = false, Point = _wayPoint});
            _timeout = FreezingTime;
        }

        public override void NextState()
        {
            base.NextState();
            _signalBus?.Fire(new Signals.FrozenStateChangedSignal { Flag = false, Point = _wayPoint});
        }

        private void OnPathChanged()
        {
            var building = _buildingManager.GetBuildingForWorkerType(GetWorkerType());
            if (building != null)
            {
                var path = _pathGraph.SearchPath(building.GetGameObject().transform.position, transform.position);
                // The flag comes from the blocked-point count of a fresh path search from the
                // building to this object, and is true at four or fewer.
                _isThreePointBlockedBefore = path.CountBlockedPoints() <= 4;
            }
            else
            {
                _isThreePointBlockedBefore = false;
            }
        }

        protected override void OnDestroy()
        {
            _signalBus.Unsubscribe<Managers.PathFinding.Signals.PathChangedSignal>(OnPathChanged);
            base.OnDestroy();
        }
    }
}
