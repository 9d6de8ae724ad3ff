/*
 * Keeps the LevelSettings asset for the level being played. It loads the asset through the
 * injected provider, then overwrites its times and predicted fail count with remote values and its
 * fail count with the saved one. A load starts at Initialize, on LevelSettingsUpdatedSignal, and
 * on LoadedLevelPackSignal while in the menu. Each successful load fires
 * LevelSettingsInitializedSignal.
 */
using Game.Managers.GameManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.PackManager.Signals;
using Game.Managers.RemoteSettingsManager;
using Game.Managers.SaveManager.Interfaces;
using ModestTree;
using System;
using UnityEngine;
using Zenject;

namespace Game.Managers.LevelSettingsManager
{
    /// <summary>
    /// Loads settings for the level that the saved level type plays and applies remote overrides.
    /// Loading is asynchronous, so accessors assert until the first load completes.
    /// </summary>
    public class LevelSettingsManager : IInitializable, IDisposable
    {
        private int _currentLevel;
        private LevelSettings _levelSettings;

        private readonly SignalBus _signalBus;
        private readonly ILevelSettingsProvider _levelSettingsProvider;
        private readonly ISaveManager _saveManager;
        private readonly GameManager.GameManager _gameManager;
        private readonly RemoteSettingsManager.RemoteSettingsManager _remoteSettingsManager;
  
        public LevelSettingsManager(ISaveManager saveManager, ILevelSettingsProvider levelSettingsProvider, GameManager.GameManager gameManager,
                                    RemoteSettingsManager.RemoteSettingsManager remoteSettingsManager, SignalBus signalBus)
        {
            _gameManager = gameManager;
            _saveManager = saveManager;
            _levelSettingsProvider = levelSettingsProvider;
            _remoteSettingsManager = remoteSettingsManager;
            _signalBus = signalBus;
        }

        public void Initialize()
        {
            LevelSettingsUpdated();

            // The handler takes no argument, so the signal's Level field is ignored and the level
            // is recomputed from storage.
            _signalBus?.Subscribe<LevelSettingsUpdatedSignal>(LevelSettingsUpdated);
            _signalBus?.Subscribe<LoadedLevelPackSignal>(OnLoadedLevelPack);
        }

        private void OnLoadedLevelPack(LoadedLevelPackSignal signal)
        {
            // Pack loads during gameplay leave the settings of the level in progress unchanged.
            if (_gameManager.GetCurrentState() == GameState.Menu)
            {
                LevelSettingsUpdated();
            }
        }

        private void OnLevelSettingsLoaded(LevelSettings obj)
        {
            // A null result keeps the previous settings and fires no signal, so IsInitialized
            // stays false if the first load returns nothing.
            if (obj != null)
            {
                _levelSettings = obj;
                // Each override passes the asset's own value as the fallback. Silver time and
                // predicted fail count read Unity RemoteSettings keys directly; for example, level
                // 7 reads level_7_silver_time. These writes change the loaded asset object itself.
                _levelSettings.FullTime = _remoteSettingsManager.GetLevelFullTime(_currentLevel,_levelSettings.FullTime);
                _levelSettings.GoldTime = _remoteSettingsManager.GetLevelGoldTime(_currentLevel, _levelSettings.GoldTime);
                _levelSettings.SilverTime = RemoteSettings.GetInt($"level_{_currentLevel}_silver_time", _levelSettings.SilverTime);
                _levelSettings.PredictedFailCount = RemoteSettings.GetInt($"level_{_currentLevel}_predicted_fail_count", _levelSettings.PredictedFailCount);
                // FailCount comes from save data, or 0 when there is no active storage.
                _levelSettings.FailCount = _saveManager.GetActiveStorage()?.GetFailLevelCount(_currentLevel) ?? 0;
                _signalBus.Fire<LevelSettingsInitializedSignal>();
            }
        }

        public bool IsInitialized()
        {
            return _levelSettings != null;
        }

        private void AssertIsInitialized()
        {
            Assert.IsNotNull(_levelSettings, $"Trying access non-initialized level balance. Wait when {nameof(LevelSettingsManager)} was be initialized.");
        }

        public int GetCurrentLevel()
        {
            AssertIsInitialized();
            return _currentLevel;
        }

        public void LevelSettingsUpdated()
        {
            var storage = _saveManager.GetActiveStorage();
            // With no active storage, level 0 is loaded.
            _currentLevel = storage != null ? GetPlayedLevel(storage) : 0;

            // The provider may answer later; until it does, the accessors assert.
            _levelSettingsProvider.GetLevelSettings(_currentLevel, OnLevelSettingsLoaded);

        }

        /// <summary>
        /// The level that the saved level type plays: the current level, the one before it for a
        /// replay, or the saved random level.
        /// </summary>
        public static int GetPlayedLevel(ISaveStorage storage)
        {
            // Example: with current level 5, Previous yields 4, Random yields the stored random
            // level, and any other type yields 5.
            switch (storage.GetTypeLevel())
            {
                case ELevelType.Previous:
                    return storage.GetCurrentLevel() - 1;
                case ELevelType.Random:
                    return storage.GetRandomLevel();
                default:
                    return storage.GetCurrentLevel();
            }
        }

        public LevelSettings GetLevelSettings()
        {
            AssertIsInitialized();
            return _levelSettings;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<LevelSettingsUpdatedSignal>(LevelSettingsUpdated);
            _signalBus?.Unsubscribe<LoadedLevelPackSignal>(OnLoadedLevelPack);
        }
    }
}
