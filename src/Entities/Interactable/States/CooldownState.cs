/*
 * Runs a countdown on an interactable and reports it through start and stop signals on the signal
 * bus. Enter starts the timer at BalanceSettings.FloatParam0 and subscribes to game-state, task
 * and bonus signals. Tick counts down through Process and PreComplete to Completed, starting a
 * looping sound in the last fifth. A task created for this object pauses the countdown in Waiting,
 * and removing that task resumes it from the remaining time. Interactions, Exit and leaving
 * gameplay stop the looping sound.
 */
using Game.Managers.AudioManager;
using UnityEngine;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Zenject;
using Game.Managers.GameManager.Signals;
using Game.Managers.TaskManager.Signals;
using Game.UI.CooldownBar.Signals;

namespace Game.Entities.Interactable.States
{
    public class CooldownState : BaseState
    {
        /// <summary>
        /// Seconds left on the countdown; it stays at -1 until Enter loads the full duration.
        /// </summary>
        private float _lastTime = -1f;
        private bool IsJolting;
        private PlayableAudio _precompleteAudio;
        private EState _state;

        private enum EState
        {
            Start,
            Waiting,
            Process,
            PreComplete,
            Completed,
        }

        /// <summary>
        /// Let other code see whether the countdown has run out or is still counting normally.
        /// </summary>
        public bool IsCompleted => _state == EState.Completed;
        public bool IsProcess => _state == EState.Process;

        /// <summary>
        /// Set in Construct, and asked by OnBonusUpdated whether the hammer bonus may apply.
        /// </summary>
        private StateController _parentStateController;
        
        public override void Enter()
        {
            base.Enter();
            _lastTime = BalanceSettings.FloatParam0;
            // Time and MaxTime let listeners show the fraction left; on Enter the two are equal.
            _signalBus?.Fire(new CooldownStartSignal()
                {State = this, Time = _lastTime, MaxTime = BalanceSettings.FloatParam0});
            _state = EState.Process;
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Subscribe<TaskCreatedSignal>(OnTaskCreated);
            _signalBus?.Subscribe<TaskRemovedSignal>(OnTaskRemoved);
            _signalBus?.Subscribe<UpdateBonusSignal>(OnBonusUpdated);
        }

        private void OnBonusUpdated(UpdateBonusSignal obj)
        {
            if (obj.BonusType == BonusType.MultifunctionalHammer)
            {
                // A hammer bonus update stops the cooldown only while it is counting normally, in
                // bonus mode, and when the parent controller allows the bonus.
                if (_state == EState.Process && _isBonusMode)
                {
                    if (_parentStateController.IsAvailableBonus())
                    {
                        _signalBus?.Fire(new CooldownStopSignal() {State = this});
                    }
                }
            }
        }

        private void OnBonusCancelled(CancelBonusSignal obj)
        {
            if (obj.BonusType == BonusType.MultifunctionalHammer)
            {
                if (_state == EState.Process)
                {
                    _signalBus?.Fire(new CooldownStartSignal()
                        {State = this, Time = _lastTime, MaxTime = BalanceSettings.FloatParam0});
                    _isBonusMode = false;
                }
            }
        }

        private void OnBonusStopped(StopBonusSignal obj)
        {
            if (obj.BonusType == BonusType.MultifunctionalHammer)
            {
                if (_state == EState.Process)
                {
                    _signalBus?.Fire(new CooldownStartSignal()
                        {State = this, Time = _lastTime, MaxTime = BalanceSettings.FloatParam0});
                    _isBonusMode = false;
                }
            }
        }

        private bool _isBonusMode;
        private void OnBonusStarted(StartBonusSignal obj)
        {
            if (obj.BonusType == BonusType.MultifunctionalHammer)
            {
                if (_state == EState.Process)
                {
                    if (_parentStateController.IsAvailableBonus())
                    {
                        _signalBus?.Fire(new CooldownStopSignal() {State = this});
                    }

                    _isBonusMode = true;
                }
            }
        }

        public override void Exit()
        {
            base.Exit();
            _signalBus?.Fire(new CooldownStopSignal() {State = this});
            // These unsubscribes mirror the four subscriptions made in Enter.
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Unsubscribe<TaskCreatedSignal>(OnTaskCreated);
            _signalBus?.Unsubscribe<TaskRemovedSignal>(OnTaskRemoved);
            _signalBus?.Unsubscribe<UpdateBonusSignal>(OnBonusUpdated);
            if (_precompleteAudio != null)
            {
                _audioManager.Stop(_precompleteAudio);
                _precompleteAudio = null;
            }
        }

        public override void ApplyHammerBonus(float multiplier)
        {
            _signalBus?.Fire(new CooldownStopSignal() { State = this });
        }

        public override void Tick()
        {
            base.Tick();

            if (_state == EState.Process || _state == EState.PreComplete)
            {
                // Only Process and PreComplete use up time; Waiting and Completed leave _lastTime
                // unchanged.
                _lastTime -= Time.deltaTime;
                if (_state == EState.Process)
                {
                    // Enters PreComplete once less than a fifth of the duration is left. Example:
                    // with FloatParam0 = 10, this happens when _lastTime drops below 2 seconds.
                    if (_lastTime / BalanceSettings.FloatParam0 < 0.2f)
                    {
                        _state = EState.PreComplete;
                        if (IsJolting)
                        {
                            StartJolting();
                        }

                        // The null check keeps one looping sound per countdown.
                        if (_precompleteAudio == null)
                        {
                            _precompleteAudio = _audioManager.Play(AudioSettings.Special1, AudioManager.EPlayMode.Loop, -1f,
                                false, AudioManager.EMixer.Sound, true);
                        }
                    }
                }
                else if (_state == EState.PreComplete)
                {
                    // Completion needs the time to go below zero, so a 10 second cooldown
                    // completes on the first Tick after 10 seconds have passed.
                    if (_lastTime < 0)
                    {
                        _state = EState.Completed;
                        if (IsJolting)
                        {
                            StopJolting();
                        }

                        _audioManager.Stop(_precompleteAudio);
                        _precompleteAudio = null;
                    }
                }
            }
        }

        public override void OnInteractionStarted()
        {
            base.OnInteractionStarted();
            _signalBus?.Fire(new CooldownStopSignal() {State = this});
            if (_precompleteAudio != null)
            {
                _audioManager.Stop(_precompleteAudio);
                _precompleteAudio = null;
            }
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            base.OnInteractionFinished(multiplier);
            if (_precompleteAudio != null)
            {
                _audioManager.Stop(_precompleteAudio);
                _precompleteAudio = null;
            }
        }

        public void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Silences the pre-complete loop whenever the game leaves the Gameplay state.
            if (signal.OldGameState == Managers.GameManager.GameState.Gameplay)
            {
                _audioManager.Stop(_precompleteAudio);
            }
        }

        public void OnTaskCreated(TaskCreatedSignal signal)
        {
            // Tasks are matched by comparing their target with this object's path controller.
            if (signal.Task.GetTarget() == _pathController)
            {
                // Waiting freezes the countdown, because Tick only counts down in Process and
                // PreComplete.
                _state = EState.Waiting;
                _signalBus?.Fire(new CooldownStopSignal() {State = this});
            }
        }

        public void OnTaskRemoved(TaskRemovedSignal signal)
        {
            if (signal.Task.GetTarget() == _pathController)
            {
                if (_state == EState.PreComplete)
                {
                    StopJolting();
                }
                // The countdown resumes from the remaining _lastTime, not the full duration. If
                // less than a fifth is left, the next Tick moves straight back into PreComplete.
                _state = EState.Process;
                _signalBus?.Fire(new CooldownStartSignal()
                    {State = this, Time = _lastTime, MaxTime = BalanceSettings.FloatParam0});
            }
        }

        [Inject]
        public void Construct(StateController parentStateController)
        {
            _parentStateController = parentStateController;
        }
    }
}
