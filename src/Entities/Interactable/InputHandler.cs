/*
 * Turns taps on an interactable object into actions. Zenject injects the collaborators into
 * Construct, which then subscribes to input and worker drag signals. OnInputDown checks that input
 * is allowed and that the tap hit this object or its current state's object. It then takes the
 * first matching action: a hammer bonus, a switch-restore tap, an instant finish, a tap on a
 * started multi-interact state, or pushing or cancelling a task. StartBonus and StopBonus set the
 * hammer mode that ApplyBonus serves.
 */
using System;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.TaskManager;
using Game.UI.Windows;
using Game.UI.Windows.TutorialWindow;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable
{
    public class InputHandler : MonoBehaviour, IInputHandler
    {
        protected GameManager                    _gameManager;
        protected GamePauseManager               _gamePauseManager;
        protected SignalBus                      _signalBus;
        protected IInteractableTarget            _interactableTarget;
        protected IHammerBonusProvider           _hammerBonusProvider;
        protected IStateController               _stateController;
        protected TaskManager                    _taskManager;
        protected ITaskTarget                    _taskTarget;
        protected IDroppableTarget               _droppableTarget;
        protected IInputManager                  _inputManager;
        protected WindowManager                  _windowManager;
                  
        /// <summary>
        /// Set between StartBonus and StopBonus; it also lets input through while the game is
        /// paused.
        /// </summary>
        protected bool                           _isStartHammerBonus;
        protected bool                           _isDraged;
        
        private  Action                          _callback;

        [Inject]
        private void Construct(SignalBus signalBus, 
                               TaskManager taskManager, 
                               IStateController stateController,
                               ITaskTarget taskTarget,
                               IInteractableTarget interactableTarget, 
                               IHammerBonusProvider hammerBonusProvider, 
                               GameManager gameManager, 
                               GamePauseManager gamePauseManager, 
                               [InjectOptional] IDroppableTarget droppableTarget, 
                               IInputManager inputManager,
                               WindowManager windowManager)
        {
            _droppableTarget = droppableTarget;
            _gamePauseManager = gamePauseManager;
            _gameManager = gameManager;
            _signalBus = signalBus;
            _hammerBonusProvider = hammerBonusProvider;
            _interactableTarget = interactableTarget;
            _taskManager = taskManager;
            _stateController = stateController;
            _taskTarget = taskTarget;
            _inputManager = inputManager;
            _windowManager = windowManager;
            // Runs from the injected method, so subclasses that override Initialize subscribe only
            // after the dependencies are stored.
            Initialize();
        }

        protected virtual void Initialize()
        {
            _signalBus?.Subscribe<InputDownSignal>(OnInputDown);
            _signalBus?.Subscribe<InputOverSignal>(OnInputOver);
            
            _signalBus?.Subscribe<WorkerDragedSignal>(OnWorkerDraged);
            _signalBus?.Subscribe<WorkerDropedSignal>(OnWorkerDroped);
        }

        protected bool CheckAbilityInput()
        {
            // Input is accepted in PreGameplay or Gameplay, and during a pause only while the
            // hammer bonus is active.
            return (_gameManager.GetCurrentState() == GameState.PreGameplay ||
                    _gameManager.GetCurrentState() == GameState.Gameplay) && 
                    (!_gamePauseManager.IsPaused() || _isStartHammerBonus);
        }

        protected bool CheckGameObject(GameObject go)
        {
            // A tap counts when it hits either this object or the object of the current state.
            return go != null && (go == gameObject || go == _stateController.GetCurrentState()?.GetGameObject());
        }

        protected virtual void OnInputDown(InputDownSignal signal)
        {
            // A showing tutorial window lets taps through even when the game state or a pause
            // would block them.
            if (CheckAbilityInput() || _windowManager.GetWindow<TutorialWindow>().IsShowing())
            {
                if (CheckGameObject(signal.GameObject))
                {
                    // A tap while a worker is dragged fires a drop, which this handler's own
                    // subscription also receives to clear _isDraged. The tap then still goes on to
                    // the actions below.
                    if (_isDraged)
                    {
                        _signalBus?.Fire(new WorkerDropedSignal());
                    }
                    
                    if (_isStartHammerBonus)
                    {
                        // If the controller implements IIgnoreBonusProvider, the bonus applies
                        // exactly when it does not ignore the hammer, without checking
                        // availability; otherwise IsAvailableBonus decides.
                        if (!(_stateController as IIgnoreBonusProvider)?.IsIgnoreHammerBonus() ??
                            _hammerBonusProvider.IsAvailableBonus())
                        {
                            ApplyBonus();
                        }
                    }
                    else if (_stateController.GetCurrentState() is Interactable.States.SwitchRestoreableState)
                    {
                        // The tap goes through only if the task manager would accept a task for
                        // this target.
                        if (_taskManager.CheckAbilityCreateTask(_taskTarget))
                        {
                            (_stateController.GetCurrentState() as ITapable)?.Tap();
                        }
                    }
                    else if (_stateController.GetCurrentState() is Interactable.States.TapableState)
                    {
                        _interactableTarget.OnInteractionFinished();
                    }
                    else if ((_stateController.GetCurrentState() as Interactable.States.ManyInteractState)?.IsStarted ?? false)
                    {
                        (_stateController.GetCurrentState() as Interactable.States.ManyInteractState)?.Tap();
                    }
                    else if (_interactableTarget.IsInteractable())
                    {
                        // Tapping toggles: a tap queues a task, and a tap while that target's task
                        // is already queued cancels it.
                        if (_taskManager.CheckTaskNotDuplicated(_taskTarget))
                        {
                            _taskManager.TryPushTask(_taskTarget, false);
                        }
                        else
                        {
                            _taskManager.TryCancelTask(_taskTarget, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drag and drop signals from any worker set and clear the flag here; they are not filtered
        /// by object.
        /// </summary>
        protected virtual void OnWorkerDraged(WorkerDragedSignal signal)
        {
            _isDraged = true;
        }

        protected virtual void OnWorkerDroped(WorkerDropedSignal signal)
        {
            _isDraged = false;
        }
        
        protected virtual void OnInputOver(InputOverSignal signal)
        {
            
        }

        public void StartBonus(Action callback)
        {
            _callback = callback;
            _isStartHammerBonus = true;
        }

        /// <summary>
        /// Invokes the callback passed to StartBonus; nothing happens after StopBonus has cleared
        /// it.
        /// </summary>
        public void ApplyBonus()
        {
            _callback?.Invoke();
        }

        public void StopBonus()
        {
            _callback = null;
            _isStartHammerBonus = false;
        }

        protected virtual void OnDestroy()
        {
            _signalBus?.Unsubscribe<InputDownSignal>(OnInputDown);
            _signalBus?.Unsubscribe<InputOverSignal>(OnInputOver);

            _signalBus.Unsubscribe<WorkerDragedSignal>(OnWorkerDraged);
            _signalBus.Unsubscribe<WorkerDropedSignal>(OnWorkerDroped);
        }
    }
}
