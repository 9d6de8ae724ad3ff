/*
 * Shows a round countdown bar over each resource provider between that provider's tap start and
 * stop signals. A start spawns a bar from the pool and records it in two maps: one from provider
 * to bar and one from bar to its countdown. While the game is unpaused and in gameplay, Tick runs
 * every countdown down and writes the progress into the bar's fill. Stop, victory and game over
 * despawn bars, a hide signal toggles a bar's visibility, and a speed signal changes its countdown
 * rate. Initialize subscribes to five signals and Dispose removes the same subscriptions.
 */
using System;
using System.Collections.Generic;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.UI.Interfaces;
using Game.UI.RoundBar.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.RoundBar
{
    public class RoundBarManager : Zenject.IInitializable, IDisposable, ITickable
    {
        private readonly GameManager _gameManager;
        private readonly GamePauseManager _gamePauseManager;
        private readonly RoundBar.Pool _producingBarPool;
        private readonly SignalBus _signalBus;
        private readonly IUIIconLocator _uiIconLocator;

        /// <summary>
        /// Lets the stop, hide and speed signals, which name only the provider, find its bar; holds
        /// at most one bar per provider.
        /// </summary>
        private readonly Dictionary<IResourceDropSettingsProvider, RoundBar> _currentBars =
            new Dictionary<IResourceDropSettingsProvider, RoundBar>();
        /// <summary>
        /// Every bar here is also a value in _currentBars; the handlers add entries to both maps
        /// together and remove them together.
        /// </summary>
        private readonly Dictionary<RoundBar, TimeoutData> _timeouts =
            new Dictionary<RoundBar, TimeoutData>();

        public RoundBarManager(RoundBar.Pool producingBarPool, GamePauseManager gamePauseManager,
            IUIIconLocator uiIconLocator, GameManager gameManager, SignalBus signalBus)
        {
            _producingBarPool = producingBarPool;
            _gamePauseManager = gamePauseManager;
            _gameManager = gameManager;
            _signalBus = signalBus;
            _uiIconLocator = uiIconLocator;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<RestoreableTapStartSignal>(OnProducingStart);
            _signalBus?.Unsubscribe<RestoreableTapStopSignal>(OnProducingStop);
            _signalBus?.Unsubscribe<RestoreableTapHideSignal>(OnProducingShowHide);
            _signalBus?.Unsubscribe<RestoreableTapSpeedChangedSignal>(OnProducingSpeedChanged);
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<RestoreableTapStartSignal>(OnProducingStart);
            _signalBus?.Subscribe<RestoreableTapStopSignal>(OnProducingStop);
            _signalBus?.Subscribe<RestoreableTapHideSignal>(OnProducingShowHide);
            _signalBus?.Subscribe<RestoreableTapSpeedChangedSignal>(OnProducingSpeedChanged);
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }
        
        public void Tick()
        {
            // While paused or outside gameplay the countdowns freeze, so a bar resumes from the
            // same fill when play continues.
            if (!_gamePauseManager.IsPaused() && _gameManager.GetCurrentState() == GameState.Gameplay)
            {
                foreach (KeyValuePair<RoundBar, TimeoutData> data in _timeouts)
                {
                    // TimeoutData is a class, so its fields can be changed through the foreach
                    // value. Speed scales elapsed time: Speed 2 with a deltaTime of 0.5 takes 1
                    // off Timeout this frame.
                    data.Value.Timeout -= Time.deltaTime * data.Value.Speed;
                    // Progress stays at 1 once Timeout reaches or passes zero, and the bar remains
                    // until a stop or end-of-game signal removes it.
                    data.Key.Fill.fillAmount = data.Value.GetProgress();
                }
            }
        }

        private void OnProducingStop(RestoreableTapStopSignal signal)
        {
            // A stop for a provider without a bar, such as a repeated stop, does nothing.
            if (_currentBars.ContainsKey(signal.ResourceTapProviderState))
            {
                RoundBar roundBar = _currentBars[signal.ResourceTapProviderState];
                _currentBars.Remove(signal.ResourceTapProviderState);
                // Removing the countdown stops Tick from writing into the bar once it is back in
                // the pool.
                _timeouts.Remove(roundBar);
                _producingBarPool.Despawn(roundBar);
            }
        }
        
        private void OnProducingShowHide(RestoreableTapHideSignal signal)
        {
            const bool isShowing = true;
            if (_currentBars.ContainsKey(signal.ResourceTapProviderState))
            {
                RoundBar roundBar = _currentBars[signal.ResourceTapProviderState];
                bool _isAlreadyShowing = signal._isShowing;
                // A true flag in the signal hides the bar and a false flag shows it; a provider
                // without a bar is ignored.
                if (_isAlreadyShowing == isShowing)
                {
                    roundBar.gameObject.SetActive(false);
                }
                else
                {
                    roundBar.gameObject.SetActive(true);
                }
            }
            
        }

        private void OnProducingStart(RestoreableTapStartSignal signal)
        {
            // Spawning resets the fill and places the bar over the provider. Dictionary.Add throws
            // if the provider already has a bar, so each start needs a stop before the next start.
            RoundBar roundBar = _producingBarPool.Spawn(signal.ResourceTapProviderState);
            _currentBars.Add(signal.ResourceTapProviderState, roundBar);
            // A positive Offset starts the countdown part way through. With Value 10 and Offset
            // -1, the countdown starts at Timeout 10 with fill 0; with Offset 4 it starts at
            // Timeout 4 with fill 0.6.
            _timeouts.Add(roundBar, new TimeoutData
            {
                Timeout = signal.Offset > 0 ? signal.Offset : signal.Value,
                MaxTimeout = signal.Value,
                Speed = signal.Speed
            });
        }
        
        private void OnProducingSpeedChanged(RestoreableTapSpeedChangedSignal signal)
        {
            if (_currentBars.ContainsKey(signal.State))
            {
                RoundBar roundBar = _currentBars[signal.State];
                // If the provider has no bar, or the bar has no countdown, the speed change is
                // dropped; otherwise the new speed applies from the next Tick.
                if (_timeouts.ContainsKey(roundBar))
                {
                    _timeouts[roundBar].Speed = signal.Value;
                }
            }
        }
        
        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Other state changes leave the bars in place, where they freeze because Tick only
            // advances them in gameplay.
            if (signal.NewGameState == GameState.Victory || signal.NewGameState == GameState.GameOver)
            {
                foreach (RoundBar roundBar in _currentBars.Values)
                {
                    _timeouts.Remove(roundBar);
                    _producingBarPool.Despawn(roundBar);
                }
                
                // The provider map is cleared after the loop because it cannot be changed while
                // its values are being enumerated.
                _currentBars.Clear();
            }
        }
        
        /// <summary>
        /// Countdown for one bar: Timeout falls from its start value toward zero, MaxTimeout is the
        /// full length, and Speed multiplies elapsed time.
        /// </summary>
        private class TimeoutData
        {
            public float MaxTimeout;
            public float Speed;
            public float Timeout;

            public float GetProgress()
            {
                // Returns the fraction elapsed, clamped to 0..1: a Timeout of 2.5 with a
                // MaxTimeout of 10 gives 1 - 0.25 = 0.75.
                return Mathf.Clamp01(1f - Timeout / MaxTimeout);
            }
        }
    }
}
