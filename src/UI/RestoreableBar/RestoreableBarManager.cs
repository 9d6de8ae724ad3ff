/*
 * Shows a pooled progress bar for each RestoreableState that is restoring, driven by signals. A
 * start signal spawns a bar and records its countdown, and Tick lowers every countdown and writes
 * the progress to the bar's fill. A speed signal changes the countdown rate. A stop signal, or a
 * Victory or GameOver state, despawns bars. The two dictionaries stay in step: every bar in
 * _currentBars has exactly one entry in _timeouts.
 */
using System.Collections.Generic;
using Game.Entities.Interactable.States;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.UI.Interfaces;
using Game.UI.RestoreableBar.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.RestoreableBar
{
    public class RestoreableBarManager: IInitializable, ITickable, System.IDisposable
    {
        private readonly GamePauseManager _gamePauseManager;
        private readonly SignalBus _signalBus;
        private readonly RestoreableBar.Pool _restoreableBarPool;
        private readonly IUIIconLocator _uiIconLocator;

        /// <summary>
        /// Maps each state to its bar; a state must be stopped before it starts again, because
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        private readonly Dictionary<RestoreableState, RestoreableBar> _currentBars = new();
        private readonly Dictionary<RestoreableBar, TimeoutData> _timeouts = new ();

        public RestoreableBarManager(
            RestoreableBar.Pool restoreableBarPool, 
            GamePauseManager gamePauseManager, 
            SignalBus signalBus, 
            IUIIconLocator uiIconLocator)
        {
            _restoreableBarPool = restoreableBarPool;
            _gamePauseManager = gamePauseManager;
            _signalBus = signalBus;
            _uiIconLocator = uiIconLocator;
        }

        /// <summary>
        /// Timeout is the remaining time and MaxTimeout the total; the progress is the elapsed
        /// fraction.
        /// </summary>
        private class TimeoutData
        {
            public float MaxTimeout;
            public float Timeout;
            public float SpeedMultiplier;

            public float GetProgress()
            {
                // Example: Timeout 3 with MaxTimeout 4 gives 0.25. Once Timeout drops below zero,
                // the clamp holds the fill at 1 until a stop signal arrives.
                return Mathf.Clamp01(1f - Timeout / MaxTimeout);
            }
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<RestoreableStartRestoreSignal>(OnRestoreableStart);
            _signalBus?.Unsubscribe<RestoreableStopRestoreSignal>(OnRestoreableStop);
            _signalBus?.Unsubscribe<RestoreableSpeedChangedSignal>(OnRestoreableSpeedChanged);
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<RestoreableStartRestoreSignal>(OnRestoreableStart);
            _signalBus?.Subscribe<RestoreableStopRestoreSignal>(OnRestoreableStop);
            _signalBus?.Subscribe<RestoreableSpeedChangedSignal>(OnRestoreableSpeedChanged);
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void Tick()
        {
            // While the game is paused, countdowns and fills stay frozen.
            if (_gamePauseManager.IsPaused()) return;
            
            foreach (var data in _timeouts)
            {
                // Only fields of the stored objects change, so the dictionary itself is not
                // modified during the loop.
                data.Value.Timeout -= Time.deltaTime * data.Value.SpeedMultiplier;
                
                data.Key.Fill.fillAmount = data.Value.GetProgress();
            }
        }

        private void OnRestoreableStop(RestoreableStopRestoreSignal signal)
        {
            if (!_currentBars.ContainsKey(signal.RestoreableState)) return;
            
            var bar = _currentBars[signal.RestoreableState];
            
            _currentBars.Remove(signal.RestoreableState);
            _timeouts.Remove(bar);

            _restoreableBarPool.Despawn(bar);
        }

        private void OnRestoreableStart(RestoreableStartRestoreSignal signal)
        {
            var bar = _restoreableBarPool.Spawn(signal.RestoreableState);
            _currentBars.Add(signal.RestoreableState, bar);
            _timeouts.Add(
                bar, 
                new TimeoutData
                {
                    Timeout = signal.CurrentValue, 
                    MaxTimeout = signal.MaxValue,
                    SpeedMultiplier = signal.Multiplier
                }
            );
        }
        
        private void OnRestoreableSpeedChanged(RestoreableSpeedChangedSignal signal)
        {
            // Speed changes for states without a bar are ignored.
            if (!_currentBars.ContainsKey(signal.RestoreableState)) return;
            
            var restoreableState = _currentBars[signal.RestoreableState];

            if (_timeouts.ContainsKey(restoreableState))
            {
                _timeouts[restoreableState].SpeedMultiplier = signal.Value;
            }
        }
        
        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if (signal.NewGameState == GameState.Victory || signal.NewGameState == GameState.GameOver)
            {
                // Bars are despawned during the loop and the map is cleared afterwards, since
                // removing from _currentBars inside the loop would throw.
                foreach (var bar in _currentBars.Values)
                {
                    _timeouts.Remove(bar);
                    _restoreableBarPool.Despawn(bar);
                }

                _currentBars.Clear();
            }
        }
    }
}
