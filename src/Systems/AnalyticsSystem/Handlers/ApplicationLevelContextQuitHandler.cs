/*
 * Reports a level quit with reason CloseApp when the app is paused or quits during a level. The
 * constructor subscribes to ApplicationPauseSignal and Application.quitting, and Dispose removes
 * both. Both routes end in OnApplicationQuit, which logs only while the game state is Gameplay or
 * PreGameplay.
 */
using System;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Zenject;

namespace Game.Systems.AnalyticsSystem.Handlers
{
    public class ApplicationLevelContextQuitHandler : IDisposable
    {
        private readonly IGameAnalyticsGroup _analytics;
        private readonly AnalyticsGlobalContext _analyticsGlobalContext;
        private readonly AnalyticsLevelContext _analyticsLevelContext;
        private readonly SignalBus _signalBus;
        private readonly GameManager _gameManager;
        private readonly ISaveManager _saveManager;

        public ApplicationLevelContextQuitHandler(IGameAnalyticsGroup analytics,
            GameManager gameManager,
            ISaveManager saveManager,
            AnalyticsGlobalContext analyticsGlobalContext,
            AnalyticsLevelContext analyticsLevelContext,
            SignalBus signalBus
        )
        {
            _analytics = analytics;
            _gameManager = gameManager;
            _saveManager = saveManager;
            _analyticsGlobalContext = analyticsGlobalContext;
            _analyticsLevelContext = analyticsLevelContext;
            _signalBus = signalBus;

            _signalBus.Subscribe<ApplicationPauseSignal>(OnApplicationPause);
            UnityEngine.Application.quitting += OnApplicationQuit;
        }

        /// <summary>
        /// Only a signal with Flag true is treated as a quit; false is ignored.
        /// </summary>
        private void OnApplicationPause(ApplicationPauseSignal obj)
        {
            if (obj.Flag)
            {
                OnApplicationQuit();
            }
        }

        public void Dispose()
        {
            UnityEngine.Application.quitting -= OnApplicationQuit;
            _signalBus.Unsubscribe<ApplicationPauseSignal>(OnApplicationPause);
        }

        /// <summary>
        /// Chooses PreviousLevelQuit when a previous level is being replayed and returns, so one
        /// quit never logs both events; the level number comes from the global context and the
        /// progress from the level context.
        /// </summary>
        private void OnApplicationQuit()
        {
            // Menu and every other state log nothing, so closing the app from the menu reports no
            // quit.
            if (_gameManager.GetCurrentState() == GameState.Gameplay || _gameManager.GetCurrentState() == GameState.PreGameplay)
            {
                if (_analyticsLevelContext.IsPreviousLevelPlaying())
                {
                    _analytics.PreviousLevelQuit(_analyticsGlobalContext.GetCurrentLevel(),
                        _analyticsLevelContext.GetCurrentSpentProgress(), ELevelQuitReason.CloseApp);
                    return;
                }

                _analytics.LevelQuit(_analyticsGlobalContext.GetCurrentLevel(),
                    _analyticsLevelContext.GetCurrentSpentProgress(), ELevelQuitReason.CloseApp);
            }
        }
    }
}
