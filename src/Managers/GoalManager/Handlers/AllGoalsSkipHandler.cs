using System.Collections;
using Game.Effects.FXPlayer;
using Game.Entities.Enums;
using Game.Managers.GameManager.States;
using Game.Managers.GoalManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.UI.Windows;
using UnityEngine;
using Zenject;

namespace Game.Managers.GoalManager.Handlers
{
    /// <summary>
    /// Passes the level when the player skips it from the pause window. The level counts as
    /// completed, so the next one opens, but with no stars, no time bonus and no reward: the score
    /// is only the resources collected so far.
    /// </summary>
    public class AllGoalsSkipHandler : LevelPassedHandler
    {
        public AllGoalsSkipHandler(SignalBus signalBus, GameManager.GameManager gameManager,
            WindowManager windowManager, AsyncManager.AsyncManager asyncManager, FXPlayer fxPlayer,
            TimeManager.TimeManager timeManager, ResourceManager.ResourceManager resourceManager,
            LevelSettingsManager.LevelSettingsManager levelSettingsManager,
            LevelCompletedManager.LevelCompletedManager levelCompletedManager,
            PuzzleManager.PuzzleManager puzzleManager, ISaveManager saveManager,
            VictoryState.Settings victorySettings,
            [Inject(Id = "ExitTarget")] GameObject exitTarget,
            [Inject(Id = "WinEffect")] GameObject winEffect)
            : base(signalBus, gameManager, windowManager, asyncManager, fxPlayer, timeManager, resourceManager,
                levelSettingsManager, levelCompletedManager, puzzleManager, saveManager, victorySettings, exitTarget,
                winEffect)
        {
        }

        public override void Initialize()
        {
            _signalBus.Subscribe<AllGoalsSkipSignal>(OnAllGoalsSkip);
        }

        public override void Dispose()
        {
            _signalBus?.TryUnsubscribe<AllGoalsSkipSignal>(OnAllGoalsSkip);
            base.Dispose();
        }

        private void OnAllGoalsSkip()
        {
            PassLevel(Skip);
        }

        private IEnumerator Skip()
        {
            PlayWinEffect();

            yield return WaitVictoryTime();

            // Recorded with no star (0, below EStar.OneStar) and no time bonus, so WinWindow shows
            // no star and a time left of 0.
            ShowWinWindow(RecordResult((EStar) 0, 0));
        }
    }
}
