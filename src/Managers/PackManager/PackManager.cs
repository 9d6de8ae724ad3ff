/*
 * Fronts the pack system for the rest of the game. Scene, level-settings and pack-state queries go
 * straight to the injected IPackCollector, while loading state and download progress come from the
 * online and offline loader services. Collector settings are saved when the application pauses and
 * again on Dispose. The pause subscription is added in Initialize and removed in Dispose. A static
 * helper maps the running Unity platform to a PlatformSyffix value.
 */
namespace Game.Managers.PackManager
{
    using System;
    using Signals;
    using UnityEngine;
    using Game.Managers.GameManager.Signals;
    using LevelSettingsManager;
    using Zenject;
    using Interfaces;

    public class PackManager : IInitializable, IDisposable, ILevelSettingsProvider
    {
        private readonly PackLoaderOnlineService _packLoaderOnlineService;
        private readonly PackLoaderOfflineService _packLoaderOfflineService;
        private readonly SignalBus _signalBus;

        private readonly IPackCollector _packCollector;

        public PackManager(PackLoaderOnlineService packLoaderOnlineService, PackLoaderOfflineService packLoaderOfflineService
            , SignalBus signalBus, IPackCollector packCollector)
        {
            _packLoaderOnlineService = packLoaderOnlineService;
            _packLoaderOfflineService = packLoaderOfflineService;
            _signalBus = signalBus;
            _packCollector = packCollector;
        }

        public void Initialize()
        {
            // The null-conditional call means a missing SignalBus skips the subscription instead
            // of throwing.
            _signalBus?.Subscribe<ApplicationPauseSignal>(OnApplicationPause);
        }

        public void Dispose()
        {
            // Saving comes before unsubscribing, so state is written on teardown even when no
            // pause signal ever arrived.
            SaveCurrentState();
            _signalBus?.Unsubscribe<ApplicationPauseSignal>(OnApplicationPause);
        }

        public void OnApplicationPause(ApplicationPauseSignal pauseState)
        {
            // Only a pause signal with Flag set triggers a save; a signal with Flag cleared does
            // nothing.
            if (pauseState.Flag)
            {
                SaveCurrentState();
            }
        }

        public void SaveCurrentState()
        {
            _packCollector.SaveSettings();
        }

        public AsyncOperation GetCurrentScene(string sceneName)
        {
            return _packCollector.GetCurrentScene(sceneName);
        }

        public void GetLevelSettings(int level, Action<LevelSettings> callback)
        {
            _packCollector.GetLevelSettings(level, callback);
        }

        public bool ContainsScene(string sceneName)
        {
            return _packCollector.ContainsScene(sceneName);
        }

        public bool IsLoadedCurrentLevelPack()
        {
            return _packCollector.IsLoadedCurrentLevelPack();
        }

        public bool IsLoadingLevelPack()
        {
            // True while either loader service is busy; this ignores the collector entirely.
            return _packLoaderOnlineService.IsLoading() || _packLoaderOfflineService.IsLoading();
        }

        public bool IsLoadingAllLevelPacks()
        {
            return _packCollector.IsLoadingAllLevelPacks();
        }

        public ECheckingPackState TryLoadNextLevelPack()
        {
            return _packCollector.TryLoadNextLevelPack();
        }

        public ECheckingPackState TryLoadLevelPack(int level)
        {
            return _packCollector.TryLoadLevelPack(level);
        }

        public bool IsLoadedAllLevelPacks()
        {
            return _packCollector.IsLoadedAllLevelPacks();
        }

        public void LoadAllLevelPacks()
        {
            _packCollector.LoadAllLevelPacks();
        }

        /// <summary>
        /// Online progress wins when both loaders are busy, and with neither busy the result is
        /// 0.0f, so 0 can mean idle as well as a load that has just begun.
        /// </summary>
        public float GetDownloadProgress()
        {
            if (_packLoaderOnlineService.IsLoading())
            {
                return _packLoaderOnlineService.GetDownloadProgress();
            }

            if (_packLoaderOfflineService.IsLoading())
            {
                return _packLoaderOfflineService.GetDownloadProgress();
            }

            return 0.0f;
        }
        
        /// <summary>
        /// Editor and player builds of Windows share one value, as do those of OSX; any other
        /// platform falls back to Windows.
        /// </summary>
        public static PlatformSyffix Platform()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return PlatformSyffix.Android;
                case RuntimePlatform.IPhonePlayer:
                    return PlatformSyffix.IOS;
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return PlatformSyffix.Windows;
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return PlatformSyffix.OSX;
                default:
                    return PlatformSyffix.Windows;
            }
        }
    }
}
