/*
 * Lets a tap on this component's own GameObject fire a hammer bonus callback and push a fast task.
 * Injection subscribes OnInputDown to InputDownSignal, and OnDestroy unsubscribes it. A tap counts
 * only in PreGameplay or Gameplay while the game is not paused. It first runs the stored callback
 * if StartBonus was called and the provider reports a bonus. Then, on its own, it pushes a fast
 * task when the injected target is interactable.
 */
using System;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.TaskManager;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker.Handlers
{
    public class InputHandler : MonoBehaviour
    {
        private GameManager _gameManager;
        private GamePauseManager _gamePauseManager;
        
        private SignalBus _signalBus;

        private TaskManager _taskManager;
        private IInteractableTarget _interactableTarget;
        private ITaskTarget         _taskTarget;
        private IHammerBonusProvider _hammerBonusProvider;
        
        private bool   _isStartHammerBonus;
        private Action _callback;
        [Inject]
        private void Construct(SignalBus signalBus, TaskManager taskManager, GameManager gameManager, GamePauseManager gamePauseManager, IInteractableTarget interactableTarget, ITaskTarget taskTarget, IHammerBonusProvider hammerBonusProvider)
        {
            _gamePauseManager = gamePauseManager;
            _gameManager = gameManager;
            _hammerBonusProvider = hammerBonusProvider;
            _signalBus = signalBus;
            // A null bus skips subscription, and the ?. in OnDestroy then skips unsubscribing as
            // well.
            _signalBus?.Subscribe<InputDownSignal>(OnInputDown);
            _taskManager    = taskManager;
            _interactableTarget = interactableTarget;
            _taskTarget = taskTarget;

        }

        private void OnInputDown(InputDownSignal signal)
        {
            if((_gameManager.GetCurrentState() == GameState.PreGameplay || _gameManager.GetCurrentState() == GameState.Gameplay) && !_gamePauseManager.IsPaused() && signal.GameObject != null && signal.GameObject == gameObject)
            {
                // A null provider makes this comparison false, so no bonus fires without one.
                if(_isStartHammerBonus && _hammerBonusProvider?.IsAvailableBonus() == true)
                {
                    ApplyBonus();
                }

                // This is not an else branch: a tap that applies the bonus can also push a task.
                if(_interactableTarget.IsInteractable())
                {
                    _taskManager.TryPushFastTask(_taskTarget);
                }
            }
        }

        public void StartBonus(Action callback)
        {
            _callback = callback;
            _isStartHammerBonus = true;
        }

        public void ApplyBonus()
        {
            // Runs the callback even if StartBonus was never called or StopBonus cleared the flag.
            // It does nothing when the callback is null.
            _callback?.Invoke();
        }
        
        public void StopBonus()
        {
            _callback           = null;
            _isStartHammerBonus = false;
        }

        private void OnDestroy()
        {
            _signalBus?.Unsubscribe<InputDownSignal>(OnInputDown);
        }
    }
}
