/*
 * Caches whether a task target has a path home, using the task manager's home path check. The
 * value is recomputed when paths change, when the target's state changes and when the game enters
 * gameplay. Subscriptions are made in Initialize and removed in Dispose, so nothing is tracked
 * before Zenject initialises the handler.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.TaskManager;
using Game.Managers.PathFinding.Signals;
using Zenject;
using Game.Entities.Interactable.Signals;

namespace Game.Entities.Interactable.Handlers
{
    public class BuildingPathAviabilityHandler : IInitializable
        , System.IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly ITaskTarget _taskTarget;
        private readonly TaskManager _taskManager;
        
        /// <summary>
        /// Starts false and is not computed in Initialize, so it stays false until the first path
        /// change, state change or switch into gameplay.
        /// </summary>
        private bool _isPathAvailable;

        public BuildingPathAviabilityHandler(
            SignalBus signalBus
            , ITaskTarget taskTarget
            , TaskManager taskManager
        )
        {
            _signalBus = signalBus;
            _taskManager = taskManager;
            _taskTarget = taskTarget;
        }
        
        public void Dispose()
        {
            _signalBus?.Unsubscribe<PathChangedSignal>(OnPathChanged);
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Unsubscribe<StateChangedSignal>(OnStateChanged);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<PathChangedSignal>(OnPathChanged);
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Subscribe<StateChangedSignal>(OnStateChanged);
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Other game states leave the cached value as it was.
            if (signal.NewGameState == GameState.Gameplay)
            {
                OnPathChanged();
            }
        }

        public bool IsPathAvailable()
        {
            return _isPathAvailable;
        }

        private void OnPathChanged()
        {
            _isPathAvailable = _taskManager.CheckPathHomeAvailable(_taskTarget);
        }

        public void OnStateChanged(StateChangedSignal signal)
        {
            OnPathChanged();
        }
    }
}
