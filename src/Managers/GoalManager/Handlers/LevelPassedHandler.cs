using System;
using System.Collections;
using Game.Effects.FXPlayer;
using Game.Entities.Enums;
using Game.Managers.GameManager;
using Game.Managers.GameManager.States;
using Game.Managers.SaveManager.Interfaces;
using Game.UI.Windows;
using Game.UI.Windows.WinWindow;
using UnityEngine;
using Zenject;

namespace Game.Managers.GoalManager.Handlers
{
    /// <summary>
    /// The steps that winning and skipping a level share. A level is passed only from Gameplay,
    /// so only once: the game changes to Victory, the win effect plays at the exit, and after the
    /// Victory waiting time the result is recorded, the current level moves on to the next one
    /// and WinWindow opens with the result.
    /// </summary>
    public abstract class LevelPassedHandler : IInitializable, IDisposable
    {
        protected readonly SignalBus _signalBus;
        protected readonly TimeManager.TimeManager _timeManager;
        protected readonly ResourceManager.ResourceManager _resourceManager;
        protected readonly ISaveManager _saveManager;

        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly GameObject _exitTarget;
        private readonly FXPlayer _fxPlayer;
        private readonly GameManager.GameManager _gameManager;
        private readonly LevelCompletedManager.LevelCompletedManager _levelCompletedManager;
        private readonly LevelSettingsManager.LevelSettingsManager _levelSettingsManager;
        private readonly PuzzleManager.PuzzleManager _puzzleManager;
        private readonly VictoryState.Settings _victorySettings;
        private readonly GameObject _winEffect;
        private readonly WindowManager _windowManager;

        private Coroutine _coroutine;

        protected LevelPassedHandler(SignalBus signalBus, GameManager.GameManager gameManager,
            WindowManager windowManager, AsyncManager.AsyncManager asyncManager, FXPlayer fxPlayer,
            TimeManager.TimeManager timeManager, ResourceManager.ResourceManager resourceManager,
            LevelSettingsManager.LevelSettingsManager levelSettingsManager,
            LevelCompletedManager.LevelCompletedManager levelCompletedManager,
            PuzzleManager.PuzzleManager puzzleManager, ISaveManager saveManager,
            VictoryState.Settings victorySettings, GameObject exitTarget, GameObject winEffect)
        {
            _signalBus = signalBus;
            _gameManager = gameManager;
            _windowManager = windowManager;
            _asyncManager = asyncManager;
            _fxPlayer = fxPlayer;
            _timeManager = timeManager;
            _resourceManager = resourceManager;
            _levelSettingsManager = levelSettingsManager;
            _levelCompletedManager = levelCompletedManager;
            _puzzleManager = puzzleManager;
            _saveManager = saveManager;
            _victorySettings = victorySettings;
            _exitTarget = exitTarget;
            _winEffect = winEffect;
        }

        public abstract void Initialize();

        /// <summary>
        /// Stops a pass still running, since the scene it works on is going away.
        /// </summary>
        public virtual void Dispose()
        {
            if (_coroutine != null && _asyncManager)
            {
                _asyncManager.StopCoroutine(_coroutine);
            }

            _coroutine = null;
        }

        /// <summary>
        /// Changes to Victory and runs the pass, unless the level is no longer in Gameplay (already
        /// won, skipped or lost).
        /// </summary>
        protected void PassLevel(Func<IEnumerator> pass)
        {
            if (_gameManager.GetCurrentState() != GameState.Gameplay)
            {
                return;
            }

            _gameManager.ChangeState(GameState.Victory);
            _coroutine = _asyncManager.StartCoroutine(pass());
        }

        /// <summary>
        /// Plays the win effect at the exit, if the level has an exit and the installer an effect.
        /// </summary>
        protected void PlayWinEffect()
        {
            if (_exitTarget && _winEffect)
            {
                _fxPlayer.Play(_winEffect, new TransformPositionProvider(_exitTarget.transform));
            }
        }

        /// <summary>
        /// The pause between the win and its result, from the Victory state settings.
        /// </summary>
        protected WaitForSeconds WaitVictoryTime()
        {
            return new WaitForSeconds(_victorySettings.WaitingTime);
        }

        /// <summary>
        /// Records the level as completed with these stars and a score of levelScore plus the
        /// resources collected, and makes the next level current. Returns what WinWindow shows.
        /// </summary>
        protected WinWindowParams RecordResult(EStar stars, int levelScore)
        {
            var level = _levelSettingsManager.GetCurrentLevel();
            var profileName = _saveManager.GetActiveStorageReference().DisplayName;
            var resources = GetResources();
            // Play time runs down only in Gameplay and is not raised by added time, so full time
            // minus it is the time the level took.
            var compliteTime = _timeManager.GetFullTime() - _timeManager.GetPlayTime();

            _levelCompletedManager.LevelCompleted(level, (int) stars, levelScore + resources, profileName, compliteTime);
            // LevelLoadingState loads the current level, so WinWindow's next level is this one;
            // a replayed previous or random level is done, and the levels after it are current.
            _saveManager.GetActiveStorage().SetCurrentLevel(level + 1);
            _saveManager.GetActiveStorage().SetTypeLevel(LevelSettingsManager.ELevelType.Current);

            return new WinWindowParams
            {
                CompliteTime = compliteTime,
                LevelScore = levelScore,
                Resources = resources,
                CurrentLevel = level + 1,
                Star = stars,
                Puzzle = _puzzleManager.IsLevelGetPuzzlePart(profileName, level)
            };
        }

        /// <summary>
        /// Saves, so the result survives the app closing on the window, then opens WinWindow.
        /// </summary>
        protected void ShowWinWindow(WinWindowParams winWindowParams)
        {
            _saveManager.Save();
            _windowManager.Show<WinWindow>(winWindowParams);
        }

        /// <summary>
        /// The position effects start from: the exit, or the origin when the level has none.
        /// </summary>
        protected Vector3 GetExitPosition()
        {
            return _exitTarget ? _exitTarget.transform.position : Vector3.zero;
        }

        /// <summary>
        /// All resources collected during the level, whether kept or spent.
        /// </summary>
        private int GetResources()
        {
            var resources = 0;

            foreach (var stack in _resourceManager.GetCollected())
                resources += stack.ResourceCount;

            return resources;
        }
    }
}
