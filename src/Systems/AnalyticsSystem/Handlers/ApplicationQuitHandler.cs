/*
 * Asks every analytics sink to flush when the app quits or receives a pause signal with Flag true.
 * The constructor makes both subscriptions, and Dispose removes them.
 */
using System;
using Game.Managers.GameManager.Signals;
using Zenject;

namespace Game.Systems.AnalyticsSystem.Handlers
{
    public class ApplicationQuitHandler : IDisposable
    {
        private readonly IGameAnalyticsGroup _analytics;
        private readonly AnalyticsGlobalContext _analyticsGlobalContext;
        private readonly SignalBus _signalBus;

        public ApplicationQuitHandler(IGameAnalyticsGroup analytics,
            AnalyticsGlobalContext analyticsGlobalContext,
            SignalBus signalBus
        )
        {
            _analytics = analytics;
            _analyticsGlobalContext = analyticsGlobalContext;
            _signalBus = signalBus;

            UnityEngine.Application.quitting += OnApplicationQuit;
            _signalBus.Subscribe<ApplicationPauseSignal>(OnApplicationPause);
        }

        /// <summary>
        /// A Flag of false returns without flushing.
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
        /// Runs in any game state; sinks that keep GenericAnalyticsSystem's empty Flush, including
        /// UnityAnalyticsSystem, do nothing here.
        /// </summary>
        private void OnApplicationQuit()
        {
            _analytics.Flush();
        }
    }
}
