using System.Collections;
using System.Linq;
using Game.Effects.FXPlayer;
using Game.Effects.FXWin;
using Game.Effects.FXWinStar;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.GameManager.States;
using Game.Managers.GoalManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using Game.UI.Windows;
using UnityEngine;
using Zenject;

namespace Game.Managers.GoalManager.Handlers
{
    /// <summary>
    /// Wins the level when its last goal completes. Before the result is taken, every object still
    /// holding free resources gives them and jumps to its end state, and all held resources fly
    /// into the time bar as extra time. Stars and score come from the time then left. A win pays
    /// the coins per level, and a win that kept the gold time adds one star to the star chest,
    /// which flies in with WinWindow and again in the menu's chest.
    /// </summary>
    public class AllGoalsCompletedHandler : LevelPassedHandler
    {
        private readonly IGameAnalyticsGroup _analytics;
        private readonly CoinManager.CoinManager _coinManager;
        private readonly FXWin _fxWin;
        private readonly FXWinStarManager _fxWinStarManager;
        private readonly InteractableManager.InteractableManager _interactableManager;
        private readonly StarManager.StarManager _starManager;

        public AllGoalsCompletedHandler(SignalBus signalBus, GameManager.GameManager gameManager,
            WindowManager windowManager, AsyncManager.AsyncManager asyncManager, FXPlayer fxPlayer,
            TimeManager.TimeManager timeManager, ResourceManager.ResourceManager resourceManager,
            LevelSettingsManager.LevelSettingsManager levelSettingsManager,
            LevelCompletedManager.LevelCompletedManager levelCompletedManager,
            PuzzleManager.PuzzleManager puzzleManager, ISaveManager saveManager,
            VictoryState.Settings victorySettings,
            [Inject(Id = "ExitTarget")] GameObject exitTarget,
            [Inject(Id = "WinEffect")] GameObject winEffect,
            InteractableManager.InteractableManager interactableManager, FXWin fxWin,
            FXWinStarManager fxWinStarManager, CoinManager.CoinManager coinManager,
            StarManager.StarManager starManager, IGameAnalyticsGroup analytics)
            : base(signalBus, gameManager, windowManager, asyncManager, fxPlayer, timeManager, resourceManager,
                levelSettingsManager, levelCompletedManager, puzzleManager, saveManager, victorySettings, exitTarget,
                winEffect)
        {
            _interactableManager = interactableManager;
            _fxWin = fxWin;
            _fxWinStarManager = fxWinStarManager;
            _coinManager = coinManager;
            _starManager = starManager;
            _analytics = analytics;
        }

        public override void Initialize()
        {
            _signalBus.Subscribe<AllGoalsCompletedSignal>(OnAllGoalsCompleted);
        }

        public override void Dispose()
        {
            _signalBus?.TryUnsubscribe<AllGoalsCompletedSignal>(OnAllGoalsCompleted);
            base.Dispose();
        }

        private void OnAllGoalsCompleted()
        {
            PassLevel(Win);
        }

        private IEnumerator Win()
        {
            PlayWinEffect();
            GiveWinResources();

            // Each held resource unit is popped and turned into time as it lands on the time bar.
            yield return _fxWin.Show();
            yield return WaitVictoryTime();

            var stars = _timeManager.GetStars();
            var winWindowParams = RecordResult(stars, _timeManager.GetRestTime());

            _analytics.CurrencyForFree(_coinManager.GetCoinsPerLevel(), EBuyItemReason.LevelWon);
            _coinManager.Increase(stars);

            // The same test as the star that analytics reports for a won previous level.
            var isStarWon = _timeManager.IsStar();

            if (isStarWon)
            {
                _starManager.Increase(1);
                // Tells the menu's star chest to show the new star arriving.
                _saveManager.GetActiveStorage().SetCollectStarEvent(true);
            }

            ShowWinWindow(winWindowParams);

            if (isStarWon)
            {
                yield return _fxWinStarManager.Show(GetExitPosition(), () => { });
                yield return _fxWinStarManager.Continue(() => { });
            }
        }

        /// <summary>
        /// Every interactable still holding free resources gives them, then jumps to its end state.
        /// </summary>
        private void GiveWinResources()
        {
            // A copy, because jumping to an end state can add or remove interactables.
            foreach (var winProvider in _interactableManager.GetInteractableTargets().OfType<IWinProvider>().ToArray())
            {
                // Read before the jump, since an object in its end state gives nothing.
                var resources = winProvider.GetGiveResources();

                if (resources.Length > 0)
                {
                    _resourceManager.Push(resources);
                }

                winProvider.ToEndState();
            }
        }
    }
}
