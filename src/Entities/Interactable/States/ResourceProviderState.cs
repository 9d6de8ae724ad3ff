/*
 * Provides the base timed resource producer. Enter pays out once, resets the timer, starts the
 * producing bar and subscribes to freeze changes. Tick counts the timer down by the effective
 * multiplier, and on expiry pays out BalanceSettings.Give and starts a new cycle. Acceleration
 * boosters and freezing combine into _currentMultiplier. Subclasses change the cycle by overriding
 * DropResources, Restart, Tick and SetSpeedMultiplier.
 */
using System;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.Signals;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.GameManager;
using Game.UI.ProducingBar.Signals;
using Game.UI.RoundBar.Signals;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States
{
    public class ResourceProviderState : BaseState, IRecoveryBonusProvider
    {
        protected float _currentTimeout;

        [Inject]
        protected GameManager _gameManager;

        protected bool _isFrozen;
        /// <summary>
        /// _speedMultiplier keeps the requested speed even while frozen. _currentMultiplier is the
        /// value actually used and is 0 while frozen.
        /// </summary>
        protected float _speedMultiplier = 1f;
        protected float _currentMultiplier = 1f;

        public override void StartLightRestorable()
        {
            _materialAnimator.StartFlashing();
            
            IsLight = true;
        }

        public override void StopLightRestorable()
        {
            _materialAnimator.StopFlashing();
            
            IsLight = false;
        }

        public override void Enter()
        {
            base.Enter();
            
            // Entering pays out right away, before the first timed cycle begins.
            DropResources();

            Restart();

            _signalBus.Fire(new ProducingStartSignal
            {
                State = this,
                Value = BalanceSettings.FloatParam0,
                Speed = _currentMultiplier
            });

            // Paired with the unsubscribe in Exit.
            _signalBus.Subscribe<FrozenStateChangedSignal>(OnFrozenStateChanged);
        }

        public override void Exit()
        {
            base.Exit();
            
            _signalBus.Fire(new ProducingStopSignal() {State = this});
            
            _signalBus.Unsubscribe<FrozenStateChangedSignal>(OnFrozenStateChanged);
        }

        public override void Tick()
        {
            base.Tick();
            
            if (_gameManager.GetCurrentState() == GameState.Gameplay)
            {
                // For example, FloatParam0 = 3 at multiplier 1.5 gives a 2-second cycle. Any
                // overshoot below zero is discarded because Restart sets an absolute value.
                _currentTimeout -= Time.deltaTime * _currentMultiplier;

                if (_currentTimeout < 0)
                {
                    _signalBus.Fire(new ProducingStopSignal() {State = this});
                    
                    DropResources();

                    Restart();

                    _signalBus.Fire(new ProducingStartSignal
                    {
                        State = this,
                        Value = BalanceSettings.FloatParam0,
                        Speed = _currentMultiplier
                    });
                }
            }
        }

        public override bool IsInteractableOrWorking()
        {
            return true;
        }

        public override void AppliedBooster(BoosterType boosterType, params object[] args)
        {
            base.AppliedBooster(boosterType, args);

            // Only Acceleration changes speed, and args[0] must be a boxed float for the cast to
            // succeed.
            if (boosterType == BoosterType.Acceleration)
                SetSpeedMultiplier((float) args[0]);
        }

        public virtual void SetSpeedMultiplier(float multiplier)
        {
            _speedMultiplier = multiplier;
            // Keeping _speedMultiplier while frozen lets an unfreeze restore the boosted speed.
            _currentMultiplier = _isFrozen ? 0 : _speedMultiplier;

            _signalBus.Fire(new ProducingSpeedChangedSignal
            {
                Value = _currentMultiplier,
                State = this
            });
        }

        public virtual bool TrySetSpeedMultiplier(float multiplier)
        {
            SetSpeedMultiplier(multiplier);
            
            // Always applies the multiplier and always reports success.
            return true;
        }

        protected virtual void DropResources()
        {
            _resourceManager.Push(BalanceSettings.Give);

            _audioManager.Play(AudioSettings.Finish);
            
            _fxFloatingResourcesManager.DropResources(transform.position, BalanceSettings.Give);
        }

        public virtual void OnFrozenStateChanged(FrozenStateChangedSignal signal)
        {
            // Reacts only when the signal's point belongs to this object's path, then re-applies
            // the stored speed so the freeze flag takes effect.
            if (_pathController.CheckWayPoint(signal.Point))
            {
                _isFrozen = signal.Flag;
                SetSpeedMultiplier(_speedMultiplier);
            }
        }

        protected virtual void Restart()
        {
            _currentTimeout = BalanceSettings.FloatParam0;
        }

        public virtual float GetLastTime()
        {
            // A frozen provider reports MaxValue, since its timer is not advancing.
            return _isFrozen ? float.MaxValue : _currentTimeout;
        }
    }
}
