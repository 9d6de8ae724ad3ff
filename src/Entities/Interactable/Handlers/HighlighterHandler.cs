/*
 * Counts down a per-frame timer and, when it runs out, asks the player notify controller to
 * highlight the goal, then draws a new random timeout from the highlight settings. Signals for
 * finished interactions, state or availability changes, the game entering PreGameplay, and removal
 * of this target's task restart the countdown. A task created for this target suspends it until
 * that task is removed. While highlighting is disabled, the game is paused, or the target is
 * unavailable or not interactable, Tick returns early and the remaining time is kept rather than
 * reset.
 */
using System;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.Signals;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
    public class HighlighterHandler : ITickable, IDisposable
    {
        private readonly GamePauseManager _gamePauseManager;
        private readonly IInteractableTarget _interactableTarget;
        private readonly IPlayerNotifyController _playerNotifyController;
        private readonly SignalBus _signalBus;
        private readonly ITaskTarget _taskTarget;
        /// <summary>
        /// True while a task aimed at this handler's task target exists. While it is set, Tick does
        /// nothing.
        /// </summary>
        private bool _isTaskCreated;
        /// <summary>
        /// Seconds left before the next highlight. It starts at 30 until the first reset replaces
        /// it with a random time from the highlight settings.
        /// </summary>
        private float _timeout = 30.0f;

        public HighlighterHandler(GamePauseManager gamePauseManager, IPlayerNotifyController playerNotifyController, SignalBus signalBus, IInteractableTarget interactableTarget, ITaskTarget taskTarget)
        {
            _gamePauseManager = gamePauseManager;
            _interactableTarget = interactableTarget;
            _playerNotifyController = playerNotifyController;
            _signalBus = signalBus;
            _taskTarget = taskTarget;

            // Three signal types share ResetTimer, so any interaction, state or availability
            // change starts a full wait again.
            _signalBus?.Subscribe<InteractionFinishedSignal>(ResetTimer);
            _signalBus?.Subscribe<StateChangedSignal>(ResetTimer);
            _signalBus?.Subscribe<AviabilityChangedSignal>(ResetTimer);
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Subscribe<TaskCreatedSignal>(OnTaskCreated);
            _signalBus?.Subscribe<TaskRemovedSignal>(OnTaskRemoved);
        }

        public void Tick()
        {
            if (!_playerNotifyController.GetHighlightSettings().Enabled || _gamePauseManager.IsPaused() ||
                !_interactableTarget.IsAvailable() || !_interactableTarget.IsInteractable() || _isTaskCreated)
            {
                return;
            }

            // The highlight fires on the first tick after the timer drops below zero. With 0.01 s
            // left and 0.016 s frames, one frame brings it to -0.006 and the next frame notifies.
            if (_timeout < 0.0f)
            {
                _playerNotifyController.NotifyHighlightGoal();
                // Rearming right after notifying means the highlight repeats at random intervals
                // for as long as the guard conditions hold.
                ResetTimer();
            }
            else
            {
                _timeout -= Time.deltaTime;
            }
        }

        public void Dispose()
        {
            // TryUnsubscribe is used so disposal does not fail for a subscription that is already
            // gone.
            _signalBus?.TryUnsubscribe<InteractionFinishedSignal>(ResetTimer);
            _signalBus?.TryUnsubscribe<StateChangedSignal>(ResetTimer);
            _signalBus?.TryUnsubscribe<AviabilityChangedSignal>(ResetTimer);
            _signalBus?.TryUnsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.TryUnsubscribe<TaskCreatedSignal>(OnTaskCreated);
            _signalBus?.TryUnsubscribe<TaskRemovedSignal>(OnTaskRemoved);
        }

        private void OnTaskCreated(TaskCreatedSignal signal)
        {
            // Compares targets by reference, so tasks for other targets leave the flag alone.
            if (signal.Task.GetTarget() == _taskTarget)
            {
                _isTaskCreated = true;
            }
        }

        private void OnTaskRemoved(TaskRemovedSignal signal)
        {
            if (signal.Task.GetTarget() == _taskTarget)
            {
                _isTaskCreated = false;
                // Restarts the countdown, so a full random wait passes after the task ends instead
                // of resuming the time that was left when the task was created.
                ResetTimer();
            }
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if (signal.NewGameState == GameState.PreGameplay)
            {
                ResetTimer();
            }
        }

        private void ResetTimer()
        {
            _timeout = _playerNotifyController.GetHighlightSettings().GetRandomTime();
        }
    }
}
