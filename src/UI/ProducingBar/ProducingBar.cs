/*
 * Shows a fill bar over each producing object and drives it from signals. A start signal spawns a
 * pooled bar at the producing state and stores its countdown. Each frame of unpaused gameplay, the
 * countdown drops by frame time times speed, and the bar's fill becomes the fraction done. A speed
 * signal changes only the speed. A stop signal despawns that state's bar, and victory or game over
 * despawn every bar. A bar is in _timeouts exactly when it is a value in _currentBars.
 */
using System;
using System.Collections.Generic;
using Game.Entities;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Managers.GameManager;
using Game.UI.ProducingBar.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.ProducingBar
{
    public class ProducingBar : MonoBehaviour
    {
        /// <summary>
        /// Spawn passes the producing state on to Reinitialize, which places the bar and empties
        /// its fill. Despawned bars are deactivated.
        /// </summary>
        public class Pool : MonoMemoryPool<BaseState, ProducingBar>
        {
            protected override void Reinitialize(BaseState state, ProducingBar item)
            {
                base.Reinitialize(state, item);
                item.Reinitialize(state);
            }

            protected override void OnDespawned(ProducingBar item)
            {
                base.OnDespawned(item);
                item.gameObject.SetActive(false);
            }
        }
        
        public Image Fill;
        
        private void Reinitialize(BaseState target)
        {
            // Uses the provider's position when the state implements IProgressBarSettingsProvider,
            // otherwise the position of the state's game object.
            transform.position = (target as IProgressBarSettingsProvider)?.GetProgressBarPosition() ?? target.GetGameObject().transform.position;
            Fill.fillAmount = 0;
        }
    }
    
    
    public class ProducingBarManager : IInitializable, IDisposable, ITickable
    {
        /// <summary>
        /// Per-bar countdown: Timeout is what remains, MaxTimeout is the starting value, and Speed
        /// multiplies elapsed time.
        /// </summary>
        private class TimeoutData
        {
            public float MaxTimeout;
            public float Timeout;
            public float Speed;
            
            /// <summary>
            /// For example, MaxTimeout 10 and Timeout 4 give 0.6. Once Timeout drops below zero,
            /// the clamp holds the fill at 1.
            /// </summary>
            public float GetProgress()
            {
                return Mathf.Clamp01(1 - Timeout / MaxTimeout);
            }
        }

        private readonly GamePauseManager _gamePauseManager;
        private readonly Managers.GameManager.GameManager _gameManager;
        protected readonly SignalBus _signalBus;
        
        private readonly ProducingBar.Pool _producingBarPool;

        private readonly Dictionary<BaseState, ProducingBar> _currentBars = new Dictionary<BaseState, ProducingBar>();
        private readonly Dictionary<ProducingBar, TimeoutData> _timeouts = new Dictionary<ProducingBar, TimeoutData>();
        
        public ProducingBarManager(ProducingBar.Pool producingBarPool, GamePauseManager gamePauseManager, Managers.GameManager.GameManager gameManager, SignalBus signalBus)
        {
            _producingBarPool = producingBarPool;
            _gamePauseManager = gamePauseManager;
            _gameManager = gameManager;
            _signalBus = signalBus;
        }

        public virtual void Dispose()
        {
            _signalBus?.Unsubscribe<ProducingStartSignal>(OnProducingStart);
            _signalBus?.Unsubscribe<ProducingStopSignal>(OnProducingStop);
            _signalBus?.Unsubscribe<ProducingSpeedChangedSignal>(OnProducingSpeedChanged);
            _signalBus?.Unsubscribe<Managers.GameManager.Signals.GameStateChangedSignal>(OnGameStateChanged);
        }

        public virtual void Initialize()
        {
            _signalBus?.Subscribe<ProducingStartSignal>(OnProducingStart);
            _signalBus?.Subscribe<ProducingStopSignal>(OnProducingStop);
            _signalBus?.Subscribe<ProducingSpeedChangedSignal>(OnProducingSpeedChanged);
            _signalBus?.Subscribe<Managers.GameManager.Signals.GameStateChangedSignal>(OnGameStateChanged);
        }
        
        public void Tick()
        {
            // Countdowns freeze while paused or outside gameplay.
            if (!_gamePauseManager.IsPaused() && _gameManager.GetCurrentState() == GameState.Gameplay)
            {
                // Only the TimeoutData objects change, not the dictionary, so enumerating it here
                // is allowed. For example, Speed 2 over a 0.5 s frame takes 1 from Timeout.
                foreach (var pair in _timeouts)
                {
                    pair.Value.Timeout -= Time.deltaTime * pair.Value.Speed;
                    pair.Key.Fill.fillAmount = pair.Value.GetProgress();
                }
            }
        }

        protected void OnProducingStop(ProducingStopSignal signal)
        {
            // A stop for a state with no bar is ignored, for example after game end has cleared
            // every bar.
            if (_currentBars.ContainsKey(signal.State))
            {
                var bar = _currentBars[signal.State];
                _currentBars.Remove(signal.State);
                _timeouts.Remove(bar);
                _producingBarPool.Despawn(bar);
            }
        }

        protected void OnProducingStart(ProducingStartSignal signal)
        {
            // Add throws if this state already has a bar, so a state must be stopped before it
            // starts again.
            var bar = _producingBarPool.Spawn(signal.State);
            _currentBars.Add(signal.State, bar);
            _timeouts.Add(bar, new TimeoutData() { Timeout = signal.Value, MaxTimeout = signal.Value, Speed = signal.Speed });
        }
        
        protected void OnProducingSpeedChanged(ProducingSpeedChangedSignal signal)
        {
            // Signals for states without a bar are ignored. The new speed applies from the next
            // Tick, and progress already made is kept.
            if (_currentBars.ContainsKey(signal.State))
            {
                var bar = _currentBars[signal.State];
                if (_timeouts.ContainsKey(bar))
                {
                    _timeouts[bar].Speed = signal.Value;
                }
            }
        }
        
        protected void OnGameStateChanged(Managers.GameManager.Signals.GameStateChangedSignal signal)
        {
            if(signal.NewGameState == GameState.Victory || signal.NewGameState == GameState.GameOver)
            {
                // Only _timeouts changes inside the loop. _currentBars is cleared afterwards
                // because it cannot change while its values are enumerated.
                foreach (var bar in _currentBars.Values)
                {
                    _timeouts.Remove(bar);
                    _producingBarPool.Despawn(bar);
                }
                _currentBars.Clear();
            }
        }
    }
}
