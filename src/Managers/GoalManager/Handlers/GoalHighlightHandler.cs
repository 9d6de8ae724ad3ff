using System;
using Game.Managers.GameManager;
using Game.Managers.GoalManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.GoalManager.Handlers
{
    /// <summary>
    /// Highlights the goals as a hint once the player has gone the highlight time without goal
    /// progress. Only unpaused Gameplay time counts, and any goal progress or highlight starts the
    /// count again, so with 25 s and no progress the goals light up every 25 s of play.
    /// </summary>
    public class GoalHighlightHandler : ITickable, IInitializable, IDisposable
    {
        private readonly GameManager.GameManager _gameManager;
        private readonly GamePauseManager _gamePauseManager;
        private readonly float _highlightTime;
        private readonly SignalBus _signalBus;

        private float _time;

        public GoalHighlightHandler(SignalBus signalBus, GameManager.GameManager gameManager,
            GamePauseManager gamePauseManager, [Inject(Id = "GoalsHighlightTime")] float highlightTime)
        {
            _signalBus = signalBus;
            _gameManager = gameManager;
            _gamePauseManager = gamePauseManager;
            _highlightTime = highlightTime;
        }

        public void Initialize()
        {
            _signalBus.Subscribe<GoalProgressUpdated>(ResetTime);
            _signalBus.Subscribe<HighlightGoalsSignal>(ResetTime);
        }

        public void Dispose()
        {
            _signalBus?.TryUnsubscribe<GoalProgressUpdated>(ResetTime);
            _signalBus?.TryUnsubscribe<HighlightGoalsSignal>(ResetTime);
        }

        public void Tick()
        {
            if (_gameManager.GetCurrentState() != GameState.Gameplay || _gamePauseManager.IsPaused())
            {
                return;
            }

            _time += Time.deltaTime;

            if (_time >= _highlightTime)
            {
                ResetTime();
                _signalBus.Fire(new HighlightGoalsSignal());
            }
        }

        private void ResetTime()
        {
            _time = 0f;
        }
    }
}
