/*
 * Typed key-value storage for player progress and settings. Get, Set and Has work on any value by
 * string key. The remaining methods are typed accessors for specific entries such as level,
 * chapter, volumes, lives, coins, stars and per-manager Settings objects. Several entries come as
 * a Get/Set/Initialize triple, so first-time setup has its own call apart from later changes. Some
 * flags are set with no argument, so this interface offers no way to clear them.
 */
using System;
using System.Collections.Generic;
using Game.Managers.BonusManager;
using Game.Managers.BoosterManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.PackManager.Collectors;
using Game.Managers.RateManager;
using Game.Managers.AchievementManager;
using Game.Managers.GameManager;
using Game.Managers.LifesManager;
using Game.Managers.Cabinet;

namespace Game.Managers.SaveManager.Interfaces
{
    public interface ISaveStorage
    {
        /// <summary>
        /// defaultValue is optional and falls back to default(T), which is null, zero or false
        /// depending on T.
        /// </summary>
        T Get<T>(string key, T defaultValue = default);
        void Set<T>(string key, T value);
        /// <summary>
        /// Checks that a key exists. A Get result equal to defaultValue does not show this by
        /// itself.
        /// </summary>
        bool Has(string key);
        int GetCurrentLevel();
        void SetCurrentLevel(int level);
        void InitializeCurrentLevel(int level);
        int GetCurrentChapter();
        void SetCurrentChapter(int chapter);
        void InitializeCurrentChapter(int chapter);
        int GetCurrentComics();
        void SetCurrentComics(int comics);
        /// <summary>
        /// InitializeCurrentComics takes no value, unlike the level and chapter initializers, so
        /// its starting value comes from the implementation.
        /// </summary>
        void InitializeCurrentComics();
        RateManager.RateManager.Settings GetRateManagerSettings();
        void SetRateManagerSettings(RateManager.RateManager.Settings settings);
        int GetRandomLevel();
        void SetRandomLevel(int level);
        ELevelType GetTypeLevel();
        void SetTypeLevel(ELevelType type);
        EGameDifficulty GetGameDifficulty();
        void SetGameDifficulty(EGameDifficulty difficulty);
        /// <summary>
        /// Fail counts are kept per level number. This interface can only increase them and has no
        /// call to reset them.
        /// </summary>
        void IncreaseFailLevelCount(int level);
        int GetFailLevelCount(int level);
        float GetMusicVolume();
        void SetMusicVolume(float value);
        float GetSoundVolume();
        void SetSoundVolume(float value);
        DateTime GetFirstGameLaunchTime();
        void SetFirstGameLaunchTime(DateTime value);
        bool GetMusicEnabled();
        void SetMusicEnabled(bool value);
        bool GetSoundEnabled();
        void SetSoundEnabled(bool value);
        string GetLocalizationAssetId(string defaultValue = null);
        void SetLocalizationAssetId(string id);
        double GetLastPlayingTime();
        void SetLastPlayingTime(double value);
        void InitializeLastPlayingTime(double value);
        int GetLastLifeCount();
        void SetLastLifeCount(int value);
        void InitializeLastLifeCount(int value);
        LifesManager.LifesManager.EState GetStateLifeManager();
        void SetStateLifeManager(LifesManager.LifesManager.EState value);
        void InitializeStateLifeManager(LifesManager.LifesManager.EState value);
        GameManager.GameState GetLastGameState();
        void SetLastGameState(GameManager.GameState value);
        void InitializeLastGameState(GameManager.GameState value);
        BoosterPlayerSettings[] GetBoostersSettings();
        void SetBoostersSettings(BoosterPlayerSettings[] value);
        /// <summary>
        /// Unlike most getters here, the coin count requires the caller to pass a default.
        /// </summary>
        int GetCoinCount(int defaultValue);
        void SetCoinCount(int value);
        BonusPlayerSettings[] GetBonusesSettings();
        void SetBonusesSettings(BonusPlayerSettings[] value);
        LevelPacksCollector.Settings GetPackCollectorSettings();
        void SetPackCollectorSettings(LevelPacksCollector.Settings value);
        /// <summary>
        /// SetFirstEvent takes no value, so this flag can be marked but not cleared through this
        /// interface; the same holds for the full game status and the first star event.
        /// </summary>
        bool GetFirstEvent();
        void SetFirstEvent();
        bool GetFullGameStatus();
        void SetFullGameStatus();
        int GetStarCount();
        void SetStarCount(int count);
        LevelCompletedManager.LevelCompletedManager.Settings GetLevelCompletedSettings();
        void SetLevelCompletedSettings(LevelCompletedManager.LevelCompletedManager.Settings settings);
        PuzzleManager.PuzzleManager.Settings GetPuzzleSettings();
        void SetPuzzleSettings(PuzzleManager.PuzzleManager.Settings settings);
        AchievementManager.AchievementManager.Settings GetAchievementsSettings();
        void SetAchievementsSettings(AchievementManager.AchievementManager.Settings settings);
        CabinetManager.Settings GetCabinetSettings();
        void SetCabinetSettings(CabinetManager.Settings settings);
        int GetStarAppearCount();
        void SetStarAppearCount(int count);
        bool GetFirstStarEvent();
        void SetFirstStarEvent();
        /// <summary>
        /// Unlike FirstStarEvent, CollectStarEvent takes a bool and so can be switched back off.
        /// </summary>
        bool GetCollectStarEvent();
        void SetCollectStarEvent(bool flag);
        /// <summary>
        /// Opened-chest levels are read as a whole list but written one level per call.
        /// </summary>
        List<int> GetLevelOpenChestList();
        void SetLevelOpenChest(int level);
        /// <summary>
        /// Booster unlocks are marked per level number and tutorial visibility per tutorial id;
        /// both are one-way marks with no clearing call.
        /// </summary>
        bool GetIsBoosterAlreadyUnlocked(int level);
        void SetIsBoosterAlreadyUnlocked(int level);
        bool GetIsTutorialAlreadyVisible(string id);
        void SetIsTutorialAlreadyVisible(string id);
        bool GetFullscreen();
        void SetFullscreen(bool flag);
        bool GetGamepad();
        void SetGamepad(bool flag);
        bool GetCustomCursor();
        void SetCustomCursor(bool flag);
    }
}
