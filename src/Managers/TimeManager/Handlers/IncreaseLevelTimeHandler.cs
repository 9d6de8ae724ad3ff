/*
 * Adds level time gradually with a visual effect. When an IncreaseLevelTimeSignal arrives, a
 * coroutine started on the async manager splits the amount into 100 equal per-frame increments.
 * Meanwhile an effect follows a point just below the time display's progress bar. After the last
 * step the effect stops, and a game sitting in GameOver is returned to Gameplay.
 */
using System;
using System.Collections;
using Game.Effects.FXPlayer;
using Game.Managers.AsyncManager;
using Game.Managers.GameManager;
using Game.Managers.TimeManager.Signals;
using Game.UI.TimeDisplay;
using UnityEngine;
using Zenject;

namespace Game.Managers.TimeManager.Handlers
{
    public class IncreaseLevelTimeHandler : IInitializable, IDisposable
    {
        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly GameManager.GameManager _gameManager;
        private readonly SignalBus _signalBus;
        private readonly TimeManager _timeManager;
        private readonly FXPlayer _fxPlayer;
        private readonly UITimeDisplay _uiTimeDisplay;
        private GameObject _timeIncreaseEffect;

        public IncreaseLevelTimeHandler(SignalBus signalBus, TimeManager timeManager, GameManager.GameManager gameManager,
            AsyncManager.AsyncManager asyncManager, FXPlayer fxPlayer, GameObject timeIncreaseEffect, UITimeDisplay uiTimeDisplay)
        {
            _asyncManager = asyncManager;
            _fxPlayer = fxPlayer;
            _signalBus = signalBus;
            _timeManager = timeManager;
            _gameManager = gameManager;
            _uiTimeDisplay = uiTimeDisplay;
            _timeIncreaseEffect = timeIncreaseEffect;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<IncreaseLevelTimeSignal>(OnIncreaseLevelTime);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<IncreaseLevelTimeSignal>(OnIncreaseLevelTime);
        }

        private void OnIncreaseLevelTime(IncreaseLevelTimeSignal signal)
        {
            _asyncManager.StartCoroutine(IncreaseLevelTime(signal.Value));
        }

        private IEnumerator IncreaseLevelTime(float time)
        {
            // Spreads the amount over 100 frames: a Value of 30 adds 0.3 per frame, which is 30 in
            // total after 100 frames.
            var increment = time / 100;
            // Offset that places the effect 0.35 units below the progress bar.
            var down = Vector3.down * 0.35f;


            FXPlayable fx = _fxPlayer.Play(
                _timeIncreaseEffect,
                new VectorPositionProvider(_uiTimeDisplay.GetProgressBarPosition() + down), -1);

            for (int i = 0; i < 100; i++)
            {
                _timeManager.IncreaseTime(increment);
               
                // The bar position is read again every frame, so the effect keeps tracking the bar
                // if the bar moves.
                fx.transform.position = _uiTimeDisplay.GetProgressBarPosition() + down;
                yield return null;
            }
                
            fx.Stop();
            
            // Runs only after all 100 increments, so a player who timed out is revived once the
            // full extra time has been added.
            if (_gameManager.GetCurrentState() == GameState.GameOver)
            {
                _gameManager.ChangeState(GameState.Gameplay);
            }
        }
    }
}
