/*
 * Tracks whether one task target can be worked on right now. It keeps cached flags for path,
 * resources, light and frozen state and refreshes them from signals on the bus. Subscriptions are
 * made in the constructor and removed in Dispose. Initialize, and each later switch into gameplay,
 * recompute path, resources and light. A flag that changes fires its own signal, and
 * UpdateAviability then folds path, resources and light into one cached value that fires
 * AviabilityChangedSignal only when it changes.
 */
using System.Linq;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.Signals;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.PathFinding.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Systems.LightSystem;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
    public class AviabilityHandler : IInitializable, System.IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly LightSystem _lightSystem;
        private readonly GameManager _gameManager;
        private readonly TaskManager _taskManager;
        private readonly ITaskTarget _taskTarget;
        private readonly IPathController _pathController;
        
        /// <summary>
        /// Last combined value, used only to detect changes in UpdateAviability; it starts false,
        /// so the first time path, resources and light are all true a signal fires.
        /// </summary>
        private bool _isAvailable;
        private bool _isPathAvailable;
        private bool _isResourcesAvailable;
        /// <summary>
        /// Chooses how OnPathChanged checks reachability; setting it does not recompute, so
        /// RecalculatePathAviability has to be called afterwards for it to take effect.
        /// </summary>
        private bool _isCheckPathOnWayPoint;
        /// <summary>
        /// Light and frozen start true, while path and resources start false until their first
        /// check, so a target is not available before it has been checked.
        /// </summary>
        private bool _isLightAvailable = true;
        private bool _isFrozenAvailable = true;

        /// <summary>
        /// pathController is optional; without it, waypoint checks report no path and frozen-point
        /// signals are ignored.
        /// </summary>
        public AviabilityHandler(
            [InjectOptional] IPathController pathController,
            ITaskTarget taskTarget,
            GameManager gameManager,
            TaskManager taskManager,
            SignalBus signalBus,
            LightSystem lightSystem
        )
        {
            _taskTarget = taskTarget;
            _gameManager = gameManager;
            _taskManager = taskManager;
            _signalBus = signalBus;
            _lightSystem = lightSystem;
            _pathController = pathController;
            
            // Subscribing here rather than in Initialize means signals are handled as soon as the
            // object is constructed, even before the first gameplay check.
            _signalBus.Subscribe<PathChangedSignal>(OnPathChanged);
            _signalBus.Subscribe<ResourceChangedSignal>(OnResourceChanged);
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus.Subscribe<FrozenStateChangedSignal>(OnFrozenStateCanged);
            _signalBus.Subscribe<StateChangedSignal>(OnStateChanged);
            _signalBus.Subscribe<LightChangeSignal>(OnLightChange);
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<PathChangedSignal>(OnPathChanged);
            _signalBus?.Unsubscribe<ResourceChangedSignal>(OnResourceChanged);
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Unsubscribe<FrozenStateChangedSignal>(OnFrozenStateCanged);
            _signalBus?.Unsubscribe<StateChangedSignal>(OnStateChanged);
            _signalBus?.Unsubscribe<LightChangeSignal>(OnLightChange);
        }

        public void Initialize()
        {
            // Outside gameplay the checks wait until OnGameStateChanged sees a switch into
            // gameplay.
            if (_gameManager.GetCurrentState() == GameState.Gameplay)
            {
                OnPathChanged();
                OnResourceChanged();
                InitializeLight();
            }
        }

        private void InitializeLight()
        {
            _isLightAvailable = _lightSystem.IsPointLighted(_taskTarget.GetGameObject().transform.position);
            UpdateAviability();
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if (signal.NewGameState == GameState.Gameplay)
            {
                OnPathChanged();
                OnResourceChanged();
                InitializeLight();
            }
        }

        public bool IsAvailable()
        {
            return IsResourcesAvailable() && IsPathAvailable() && IsFrozenAvailable() && IsLightAvailable();
        }

        public bool IsPathAvailable()
        {
            return _isPathAvailable;
        }

        public bool IsResourcesAvailable()
        {
            return _isResourcesAvailable;
        }

        public bool IsFrozenAvailable()
        {
            return _isFrozenAvailable;
        }

        public bool IsLightAvailable()
        {
            return _isLightAvailable;
        }

        public void SetCheckPathOnWayPoint(bool flag)
        {
            _isCheckPathOnWayPoint = flag;
        }

        private void OnResourceChanged()
        {
            var resourceAviability = _taskManager.CheckRequireResources(_taskTarget);

            // Signal and recomputation happen only on a change; for example, with the initial
            // false a first check returning false fires nothing, while true fires the resources
            // signal and updates the combined value.
            if (_isResourcesAvailable != resourceAviability)
            {
                _isResourcesAvailable = resourceAviability;
                _signalBus.Fire(new ResourcesAviabilityChangedSignal() {Flag = _isResourcesAvailable});
                UpdateAviability();
            }
        }

        private void OnPathChanged()
        {
            // In waypoint mode the path counts as available if any waypoint is reachable, and an
            // empty waypoint list or a missing path controller gives false; otherwise the task
            // manager's worker path check decides.
            var pathAviability = _isCheckPathOnWayPoint
                ? _pathController?.GetWayPoints().Any(x => _taskManager.CheckPathAvailable(_taskTarget, x)) ?? false
                : _taskManager.CheckWorkerPathAvailable(_taskTarget);

            if (_isPathAvailable != pathAviability)
            {
                _isPathAvailable = pathAviability;
                _signalBus.Fire(new PathAviabilityChangedSignal() {Flag = _isPathAvailable});
                UpdateAviability();
            }
        }

        /// <summary>
        /// Computed on demand rather than read from the cache; the waypoint branch matches
        /// OnPathChanged, but the other branch uses the hero variant of the worker path check.
        /// </summary>
        public bool IsGamepadTargetPathAvailable()
        {
            if (_isCheckPathOnWayPoint)
            {
                return _pathController?.GetWayPoints().Any(x => _taskManager.CheckPathAvailable(_taskTarget, x)) ?? false;
            }

            return _taskManager.CheckWorkerPathAvailableForHero(_taskTarget);
        }
        
        private void OnFrozenStateCanged(FrozenStateChangedSignal signal)
        {
            // Only freeze signals for a point that this target's path controller recognises are
            // handled; freezing also cancels any task queued for the target.
            if (_pathController?.CheckWayPoint(signal.Point) ?? false)
            {
                if(signal.Flag)
                {
                    _taskManager.TryCancelTask(_taskTarget, false);
                }
                _isFrozenAvailable = !signal.Flag;
            }
        }

        public void OnStateChanged(StateChangedSignal signal)
        {
            // A state change of the target may change what it requires, so resources are checked
            // again.
            OnResourceChanged();
        }

        public void OnLightChange(LightChangeSignal signal)
        {
            // Here the signal's state becomes the light flag directly, whereas InitializeLight
            // asks the light system about the target's position.
            var lightAviability = signal.SignalState;

            if (_isLightAvailable != lightAviability)
            {
                _isLightAvailable = lightAviability;
                UpdateAviability();
            }
        }

        /// <summary>
        /// Lets other code force a path check, for example after SetCheckPathOnWayPoint changes the
        /// mode.
        /// </summary>
        public void RecalculatePathAviability()
        {
            OnPathChanged();
        }

        private void UpdateAviability()
        {
            // Combines only path, resources and light; the frozen flag reaches callers through
            // IsAvailable instead.
            var aviability = _isPathAvailable && _isResourcesAvailable && _isLightAvailable;

            if (_isAvailable != aviability)
            {
                _isAvailable = aviability;
                _signalBus.Fire(new AviabilityChangedSignal());
            }
        }
    }
}
