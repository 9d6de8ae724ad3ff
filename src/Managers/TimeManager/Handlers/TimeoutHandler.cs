/*
 * Ends the level when time runs out. A TimeoutSignal received during Gameplay counts the timeout,
 * switches the game to GameOver and opens the fail window. The window is filled with completion
 * time, displayed level, collected resource total, score and puzzle status, each computed at that
 * moment from the resource and time managers. Signals received in any other state are ignored.
 */
using System;
using Game.Entities;
using Game.Managers.GameManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.PuzzleManager;
using Game.Managers.ResourceManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TimeManager.Signals;
using Game.UI.TimeDisplay;
using Game.UI.Windows;
using Game.UI.Windows.FailWindow;
using UnityEngine;
using Zenject;

namespace Game.Managers.TimeManager.Handlers
{
    public class TimeoutHandler : IInitializable, IDisposable
    {
        private readonly GameManager.GameManager _gameManager;
        private readonly SignalBus _signalBus;
        private readonly WindowManager _windowManager;
        private readonly PuzzleManager.PuzzleManager _puzzleManager;
        private int _timeoutCount;
        private TimeManager _timeManager;
        private ResourceManager.ResourceManager _resourceManager;
        private readonly LevelSettingsManager.LevelSettingsManager _levelSettings;
        private readonly ISaveManager _saveManager;

        public TimeoutHandler(SignalBus signalBus, GameManager.GameManager gameManager, WindowManager windowManager,
            TimeManager timeManager, ISaveManager saveManager, ResourceManager.ResourceManager resourceManager,
           PuzzleManager.PuzzleManager puzzleManager, LevelSettingsManager.LevelSettingsManager levelSettings)
        {
            _signalBus = signalBus;
            _gameManager = gameManager;
            _windowManager = windowManager;
            _timeManager = timeManager;
            _resourceManager = resourceManager;
            _levelSettings = levelSettings;
            _puzzleManager = puzzleManager;
            _saveManager = saveManager;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<TimeoutSignal>(OnTimeoutSignal);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<TimeoutSignal>(OnTimeoutSignal);
        }

        private void OnTimeoutSignal()
        {
            // The state check stops repeated timeout signals from reopening the fail window once
            // the game is already over.
            if (_gameManager.GetCurrentState() == GameState.Gameplay)
            {
                _timeoutCount++;
                _gameManager.ChangeState(GameState.GameOver);
                // CurrentLevel is shown one higher than GetCurrentLevel returns, while the puzzle
                // lookup uses the raw value together with the active save's display name.
                _windowManager.Show<FailWindow>(new FailWindowParams
                {
                    CompliteTime = GetCompliteTime(),
                    CurrentLevel = _levelSettings.GetCurrentLevel() + 1,
                    Resources = GetResource(),
                    LevelScore = GetLevelScore(),
                    Puzzle = _puzzleManager.IsLevelGetPuzzlePart(_saveManager.GetActiveStorageReference().DisplayName,
                        _levelSettings.GetCurrentLevel())
                });
            }
        }

        /// <summary>
        /// Score is the sum of collected resource counts plus the remaining time. For example,
        /// stacks of 5 and 7 with 20 left give 32.
        /// </summary>
        private int GetLevelScore()
        {
            var score = 0;

            foreach (var stack in _resourceManager.GetCollected())
                score += stack.ResourceCount;

            score += _timeManager.GetRestTime();

            return score;
        }

        /// <summary>
        /// Elapsed time is the full time minus what remains: a full time of 120 with 20 remaining
        /// gives 100.
        /// </summary>
        private float GetCompliteTime()
        {
            var restTime = _timeManager.GetRestTime();
            return _timeManager.GetFullTime() - restTime;
        }

        /// <summary>
        /// Same sum as the resource part of GetLevelScore, without the remaining time.
        /// </summary>
        private int GetResource()
        {
            var resources = 0;

            foreach (var stack in _resourceManager.GetCollected())
                resources += stack.ResourceCount;

            return resources;
        }
    }
}
