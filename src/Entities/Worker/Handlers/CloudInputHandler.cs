/*
 * Turns a tap on this worker into a task for the nearest matching target. Zenject calls
 * Initialize, which subscribes to four signals and runs a first CheckDroppableTargets, and Dispose
 * removes the same subscriptions. CheckDroppableTargets is the shared step. It enables the
 * worker's collider only while the interactable manager reports droppable targets, and it stores
 * in _taskTarget the closest interactable target of the worker's type. OnInputPreDown reruns it on
 * each accepted tap and pushes that target to the task manager, while the drop and state signals
 * reset the animation or refresh the choice.
 */
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.InteractableManager;
using Game.Managers.TaskManager;
using Game.UI.Windows;
using Game.UI.Windows.TutorialWindow;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker.Handlers
{
    public class CloudInputHandler : IInitializable, System.IDisposable
    {
        private GameManager               _gameManager;
        private GamePauseManager          _gamePauseManager;
        private InteractableManager       _interactableManager;
        private SignalBus                 _signalBus;
        private WorkerFacade              _workerFacade;
        private Vector3                   _lastPosition;
        
        private WindowManager _windowManager;
        private bool                      _isDraged;
        private TaskManager               _taskManager;
        /// <summary>
        /// Holds the closest matching target from the latest CheckDroppableTargets run. It is null
        /// until a run finds one, and a run with no candidates leaves it unchanged.
        /// </summary>
        private ITaskTarget               _taskTarget;

        [Inject]
        public void Construct(GameManager gameManager, GamePauseManager gamePauseManager, SignalBus signalBus,
                              WorkerFacade workerFacade, InteractableManager interactableManager, WindowManager windowManager, TaskManager taskManager)
        {
            _gameManager         = gameManager;
            _gamePauseManager    = gamePauseManager;
            _interactableManager = interactableManager;
            _signalBus           = signalBus;
            _workerFacade        = workerFacade;
            _windowManager = windowManager;
            _taskManager         = taskManager;
        }

        public void Initialize()
        {
            _signalBus.Subscribe<InputPreDownSignal>(OnInputPreDown);
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus.Subscribe<Signals.DroppableTargetCreatedSignal>(CheckDroppableTargets);
            _signalBus.Subscribe<Signals.WorkerDropedSignal>(OnWorkerDroped);
            // Runs once at setup, so the collider state and a target are ready before any signal
            // arrives.
            CheckDroppableTargets();
        }
        
        public void Dispose()
        {
            _signalBus.Unsubscribe<InputPreDownSignal>(OnInputPreDown);
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus.Unsubscribe<Signals.DroppableTargetCreatedSignal>(CheckDroppableTargets);
            _signalBus.Unsubscribe<Signals.WorkerDropedSignal>(OnWorkerDroped);
        }

        public void OnInputPreDown(InputPreDownSignal signal)
        {
            // && binds tighter than ||, so a showing TutorialWindow passes this check even outside
            // PreGameplay and Gameplay, or while the game is paused.
            if((_gameManager.GetCurrentState() == GameState.PreGameplay || _gameManager.GetCurrentState() == GameState.Gameplay) && !_gamePauseManager.IsPaused() || _windowManager.GetWindow<TutorialWindow>().IsShowing())
            {
                if(signal.GameObject == _workerFacade.GetGameObject())
                {
                    // A busy worker ignores the tap, so no second task is pushed while one is
                    // running.
                    if(!_workerFacade.WorkerModel.GetWorkerState().IsBusy())
                    {
                        // The nearest target is chosen where the cloud stands now (at Initialize
                        // it stood where it was made, before its building placed it). Nothing is
                        // pushed if no target was found or the target is not interactable right now.
                        CheckDroppableTargets();
                        if((_taskTarget as IInteractableTarget)?.IsInteractable() ?? false)
                        {
                            _taskManager.TryPushTask(_taskTarget, true);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Resets the drag flag and returns the worker to the Staying animation on every
        /// WorkerDropedSignal.
        /// </summary>
        public void OnWorkerDroped(Signals.WorkerDropedSignal signal)
        {
            _isDraged = false;
            _workerFacade.WorkerAnimationController.SetState(Systems.AISystem.Enums.EAIAnimationState.Staying);
        }
        
        public void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Entering PreGameplay refreshes the collider and the target; other state changes are
            // ignored.
            if(signal.NewGameState == GameState.PreGameplay )
            {
                CheckDroppableTargets();
            }
        }
        
        private void CheckDroppableTargets()
        {
            // Unity's bool conversion is false for a missing or destroyed collider, so the toggle
            // is skipped in that case.
            if(_workerFacade.GetCollider())
            {
                _workerFacade.GetCollider().enabled = _interactableManager.IsDroppableTargets();
            }

            // Candidates are interactable targets that also implement ITaskTarget and report the
            // same worker type as this worker.
            ITaskTarget[] targets = _interactableManager.GetInteractableTargets().OfType<ITaskTarget>().Where(x => x.GetWorkerType() == _workerFacade.GetWorkerType()).ToArray();
            float         distance = float.MaxValue;
            Vector3       position = _workerFacade.GetGameObject().transform.position;

            foreach(var target in targets)
            {
                // Passing a Vector3 to Vector2.Distance drops z, so a worker at (0,0,5) and a
                // target at (3,4,-10) are 5 apart.
                var distanceTemp = Vector2.Distance(position, target.GetGameObject().transform.position);
                // The strict < keeps the first of several equally distant targets, in the
                // manager's order.
                if(distanceTemp < distance)
                {
                    _taskTarget = target;
                    distance     = distanceTemp;
                }
            }
        }
    }
}
