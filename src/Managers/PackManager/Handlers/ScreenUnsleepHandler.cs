/*
 * Keeps the device screen awake while any level pack is loading. It records pack numbers from
 * started-loading signals and removes them on loaded signals. After each change it sets
 * Screen.sleepTimeout to NeverSleep while entries remain, or back to the system setting when none
 * do. Subscriptions are added in Initialize and removed in Dispose.
 */
namespace Game.Managers.PackManager.Handlers
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Zenject;
    using Signals;

    public class ScreenUnsleepHandler : IInitializable, IDisposable
    {
        private SignalBus _signalBus;
        private PackLoaderOfflineService _loaderOfflineService;
        private PackLoaderOnlineService _loaderOnlineService;
        
        /// <summary>
        /// Holds one entry per started signal, so a number started twice needs two loaded signals
        /// before it is gone; List.Remove drops only the first match and ignores numbers it does
        /// not hold.
        /// </summary>
        private List<int> _loadingPacks = new List<int>();

        public ScreenUnsleepHandler(SignalBus signalBus, PackLoaderOfflineService loaderOfflineService, PackLoaderOnlineService loaderOnlineService)
        {
            _loaderOfflineService = loaderOfflineService;
            _loaderOnlineService = loaderOnlineService;
            _signalBus = signalBus;
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<LoadedLevelPackSignal>(OnLoaded);
            _signalBus.Unsubscribe<StartedLoadingLevelPackSignal>(OnStartedLoading);
        }

        public void Initialize()
        {
            _signalBus.Subscribe<LoadedLevelPackSignal>(OnLoaded);
            _signalBus.Subscribe<StartedLoadingLevelPackSignal>(OnStartedLoading);
        }

        public void OnStartedLoading(StartedLoadingLevelPackSignal signal)
        {
            _loadingPacks.Add(signal.Number);
            CheckScreenState();
        }

        public void OnLoaded(LoadedLevelPackSignal signal)
        {
            _loadingPacks.Remove(signal.Number);
            CheckScreenState();
        }

        private void CheckScreenState()
        {
            if(_loadingPacks.Count > 0)
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                Debug.Log("Screen never sleep");
            }
            else
            {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                Debug.Log("Screen can sleep");
            }
        }
    }
}
