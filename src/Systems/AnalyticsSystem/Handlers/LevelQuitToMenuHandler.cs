/*
 * Logs a level quit with reason QuitToMenu when the game state changes from Gameplay to Menu. The
 * constructor subscribes to GameStateChangedSignal, and Dispose unsubscribes.
 */
using System;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Zenject;

namespace Game.Systems.AnalyticsSystem.Handlers
{
    public class LevelQuitToMenuHandler : IDisposable
    {
        private readonly AnalyticsGlobalContext _analyticsGlobalContext;
        private readonly AnalyticsLevelContext _analyticsLevelContext;
        private readonly IGameAnalyticsGroup _gameAnalytics;
        private readonly SignalBus _signalBus;

        public LevelQuitToMenuHandler(SignalBus signalBus,
            IGameAnalyticsGroup gameAnalytics,
            AnalyticsGlobalContext analyticsGlobalContext,
            AnalyticsLevelContext analyticsLevelContext
        )
        {
            _signalBus = signalBus;
            _gameAnalytics = gameAnalytics;
            _analyticsGlobalContext = analyticsGlobalContext;
            _analyticsLevelContext = analyticsLevelContext;

            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        private void OnGameStateChanged(GameStateChangedSignal obj)
        {
            // Only this exact transition counts; leaving PreGameplay for Menu, or Gameplay for any
            // other state, logs nothing.
            if (obj.OldGameState == GameState.Gameplay && obj.NewGameState == GameState.Menu)
            {
                // As in the app-close handler, a replayed previous level gets PreviousLevelQuit
                // and the return keeps LevelQuit from also firing; both read level and progress
                // from the shared contexts at the moment of the state change.
                if (_analyticsLevelContext.IsPreviousLevelPlaying())
                {
                    _gameAnalytics.PreviousLevelQuit(_analyticsGlobalContext.GetCurrentLevel(),
                        _analyticsLevelContext.GetCurrentSpentProgress(), ELevelQuitReason.QuitToMenu);

                    return;
                }

                _gameAnalytics.LevelQuit(_analyticsGlobalContext.GetCurrentLevel(),
                    _analyticsLevelContext.GetCurrentSpentProgress(), ELevelQuitReason.QuitToMenu);
            }
        }
    }
}
