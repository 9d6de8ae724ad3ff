/*
 * Keeps game save state in memory as one string-keyed Hashtable, with a typed get/set pair for
 * each setting, counter, flag and manager settings object. Get falls back to the caller's default
 * when the key is absent or the stored value won't cast to the requested type. Each entry's key
 * comes from a protected key method, all virtual except the difficulty key, so a subclass can
 * rename keys while the accessors stay the same. Initialize methods write only when their key is
 * missing, which seeds first-run values without overwriting loaded ones.
 */
using Game.Entities;
using Game.Helpers;
using Game.Managers.AchievementManager;
using Game.Managers.BonusManager;
using Game.Managers.BoosterManager;
using Game.Managers.Cabinet;
using Game.Managers.ChestManager;
using Game.Managers.GameManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LifesManager;
using Game.Managers.PackManager.Collectors;
using Game.Managers.PuzzleManager;
using Game.Managers.RateManager;
using Game.Managers.ResourceManager;
using Game.Managers.SaveManager.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Managers.SaveManager.FileManager
{
    [Serializable]
    public class FileSaveStorage : ISaveStorage
    {
        /// <summary>
        /// Values are held as object, so value types are boxed and arrays or lists are held by
        /// reference. All accessors share this one table; two key methods that return the same
        /// string would overwrite each other.
        /// </summary>
        private readonly Hashtable Data = new Hashtable();

        public bool Has(string key)
        {
            return this.Data.ContainsKey(key);
        }

        /// <summary>
        /// Example: after Set&lt;int&gt;("music_volume", 80), GetMusicVolume asks for a float;
        /// unboxing an int as float throws InvalidCastException, which is swallowed, so 80f comes
        /// from the default rather than the stored value. A stored null read as a reference type
        /// returns null, not the default.
        /// </summary>
        public T Get<T>(string key, T defaultValue = default(T))
        {
            if (!this.Data.ContainsKey(key))
            {
                return defaultValue;
            }
            try
            {
                return (T)this.Data[key];
            }
            catch (InvalidCastException)
            {
            }
            return defaultValue;
        }

        /// <summary>
        /// Overwrites unconditionally; any type can go under any key, and the type is checked only
        /// later, when Get casts.
        /// </summary>
        public void Set<T>(string key, T value)
        {
            this.Data[key] = value;
        }

        protected virtual string GetRateManagerSettingsKey()
        {
            return "rate_settings";
        }

        public RateManager.RateManager.Settings GetRateManagerSettings()
        {
            // When the key is missing, a fresh Settings is returned but not stored, so changes to
            // it persist only after SetRateManagerSettings.
            return this.Get<RateManager.RateManager.Settings>(GetRateManagerSettingsKey(), new RateManager.RateManager.Settings());
        }

        public void SetRateManagerSettings(RateManager.RateManager.Settings settings)
        {
            this.Set<RateManager.RateManager.Settings>(GetRateManagerSettingsKey(), settings);
        }

        protected virtual string GetCurrentLevelKey()
        {
            return "current_level";
        }

        public void SetCurrentLevel(int level)
        {
            this.Set<int>(GetCurrentLevelKey(), level);
        }

        public int GetCurrentLevel()
        {
            // Unset reads as level 0.
            return this.Get<int>(GetCurrentLevelKey(), 0);
        }

        /// <summary>
        /// Has looks only at key presence, so a stored 0 counts as set and is not replaced.
        /// </summary>
        public void InitializeCurrentLevel(int level)
        {
            if (!Has(GetCurrentLevelKey()))
            {
                SetCurrentLevel(level);
            }
        }

        protected virtual string GetCurrentChapterKey()
        {
            return "current_chapter";
        }

        public void SetCurrentChapter(int chapter)
        {
            this.Set<int>(GetCurrentChapterKey(), chapter);
        }

        public int GetCurrentChapter()
        {
            return this.Get<int>(GetCurrentChapterKey(), 0);
        }

        public void InitializeCurrentChapter(int chapter)
        {
            if (!Has(GetCurrentChapterKey()))
            {
                SetCurrentChapter(chapter);
            }
        }

        protected virtual string GetCurrentComicsKey()
        {
            return "current_comics";
        }

        public void SetCurrentComics(int comics)
        {
            this.Set<int>(GetCurrentComicsKey(), comics);
        }

        public int GetCurrentComics()
        {
            return this.Get<int>(GetCurrentComicsKey(), 0);
        }

        /// <summary>
        /// GetCurrentComics already returns 0 when unset; seeding 0 here only makes the key
        /// present, so later Has checks see it.
        /// </summary>
        public void InitializeCurrentComics()
        {
            if (!Has(GetCurrentComicsKey()))
            {
                SetCurrentComics(0);
            }
        }

        protected virtual string GetRandomLevelKey()
        {
            return "random_level";
        }

        public void SetRandomLevel(int level)
        {
            this.Set<int>(GetRandomLevelKey(), level);
        }

        public int GetRandomLevel()
        {
            return this.Get<int>(GetRandomLevelKey(), 0);
        }

        protected virtual string GetTypeLevelKey()
        {
            return "type_level";
        }

        public void SetTypeLevel(ELevelType type)
        {
            this.Set<ELevelType>(GetTypeLevelKey(), type);
        }

        public ELevelType GetTypeLevel()
        {
            // Unset reads as ELevelType.Current.
            return this.Get<ELevelType>(GetTypeLevelKey(), ELevelType.Current);
        }

        /// <summary>
        /// The only key method that is not virtual, so a subclass cannot rename this key. Unset
        /// difficulty reads as EGameDifficulty.Challenge.
        /// </summary>
        protected string GetGameDifficultyKey()
        {
            return "game_difficulty";
        }

        public EGameDifficulty GetGameDifficulty()
        {
            return this.Get<EGameDifficulty>(GetGameDifficultyKey(), EGameDifficulty.Challenge);
        }

        public void SetGameDifficulty(EGameDifficulty difficulty)
        {
            this.Set<EGameDifficulty>(GetGameDifficultyKey(), difficulty);
        }

        protected virtual string GetFailLevelCountKey(int level)
        {
            // One entry per level number. Example: level 3 gives "level_fail_count_3".
            return string.Format("level_fail_count_{0}", level);
        }

        public void IncreaseFailLevelCount(int level)
        {
            // Unset reads as default(int) 0, so the first failure of a level stores 1 and the next
            // stores 2.
            Set<int>(GetFailLevelCountKey(level), GetFailLevelCount(level) + 1);
        }

        public int GetFailLevelCount(int level)
        {
            return Get<int>(GetFailLevelCountKey(level));
        }

        protected virtual string GetMusicEnabledKey()
        {
            return "music_enabled";
        }

        public bool GetMusicEnabled()
        {
            return this.Get<bool>(GetMusicEnabledKey(), true);
        }

        public void SetMusicEnabled(bool value)
        {
            this.Set<bool>(GetMusicEnabledKey(), value);
        }

        protected virtual string GetMusicVolumeKey()
        {
            return "music_volume";
        }

        public float GetMusicVolume()
        {
            // Unset volume reads as 80f; nothing here limits the range of a stored value.
            return this.Get<float>(GetMusicVolumeKey(), 80f);
        }

        public void SetMusicVolume(float value)
        {
            this.Set<float>(GetMusicVolumeKey(), value);
        }

        protected virtual string GetSoundEnabledKey()
        {
            return "sound_enabled";
        }

        public bool GetSoundEnabled()
        {
            return this.Get<bool>(GetSoundEnabledKey(), true);
        }

        public void SetSoundEnabled(bool value)
        {
            this.Set<bool>(GetSoundEnabledKey(), value);
        }

        protected virtual string GetSoundVolumeKey()
        {
            return "sound_volume";
        }

        public float GetSoundVolume()
        {
            return this.Get<float>(GetSoundVolumeKey(), 80f);
        }

        public void SetSoundVolume(float value)
        {
            this.Set<float>(GetSoundVolumeKey(), value);
        }

        protected virtual string GetLocalizationAssetIdKey()
        {
            return "localization";
        }

        public string GetLocalizationAssetId(string defaultValue = null)
        {
            // The caller's default is passed through; a key holding null returns null, not that
            // default.
            return this.Get<string>(GetLocalizationAssetIdKey(), defaultValue);
        }

        public void SetLocalizationAssetId(string id)
        {
            this.Set<string>(GetLocalizationAssetIdKey(), id);
        }

        protected virtual string GetLastPlayingTimeKey()
        {
            return "last_time";
        }

        public double GetLastPlayingTime()
        {
            // Unset reads as 0.
            return this.Get<double>(GetLastPlayingTimeKey(), 0);
        }

        public void SetLastPlayingTime(double value)
        {
            this.Set<double>(GetLastPlayingTimeKey(), value);
        }

        public void InitializeLastPlayingTime(double value)
        {
            if (!Has(GetLastPlayingTimeKey()))
            {
                SetLastPlayingTime(value);
            }
        }

        protected virtual string GetLastLifeCountKey()
        {
            return "count_life";
        }

        public int GetLastLifeCount()
        {
            return this.Get<int>(GetLastLifeCountKey(), 0);
        }

        public void SetLastLifeCount(int value)
        {
            this.Set<int>(GetLastLifeCountKey(), value);
        }

        public void InitializeLastLifeCount(int value)
        {
            if (!Has(GetLastLifeCountKey()))
            {
                SetLastLifeCount(value);
            }
        }

        protected virtual string GetStateLifeManagerKey()
        {
            return "state_lm";
        }

        /// <summary>
        /// Unset state reads as EState.Full.
        /// </summary>
        public LifesManager.LifesManager.EState GetStateLifeManager()
        {
            return this.Get<LifesManager.LifesManager.EState>(GetStateLifeManagerKey(), LifesManager.LifesManager.EState.Full);
        }

        public void SetStateLifeManager(LifesManager.LifesManager.EState value)
        {
            Set<LifesManager.LifesManager.EState>(GetStateLifeManagerKey(), value);
        }

        public void InitializeStateLifeManager(LifesManager.LifesManager.EState value)
        {
            if (!Has(GetStateLifeManagerKey()))
            {
                SetStateLifeManager(value);
            }
        }

        protected virtual string GetLastGameStateKey()
        {
            return "last_gameState";
        }

        public GameState GetLastGameState()
        {
            // Unset reads as GameState.Empty.
            return this.Get<GameState>(GetLastGameStateKey(), GameState.Empty);
        }

        public void SetLastGameState(GameState value)
        {
            this.Set<GameState>(GetLastGameStateKey(), value);
        }

        public void InitializeLastGameState(GameState value)
        {
            if (!Has(GetLastGameStateKey()))
            {
                SetLastGameState(value);
            }
        }

        protected virtual string GetBoostersSettingsKey()
        {
            return "boosters_player_settings";
        }

        public BoosterPlayerSettings[] GetBoostersSettings()
        {
            // No default is given, so a missing key returns null and callers must handle it.
            return Get<BoosterPlayerSettings[]>(GetBoostersSettingsKey());
        }

        public void SetBoostersSettings(BoosterPlayerSettings[] value)
        {
            Set<BoosterPlayerSettings[]>(GetBoostersSettingsKey(), value);
        }

        protected virtual string GetStarCountKey()
        {
            return "star_count";
        }

        public int GetStarCount()
        {
            // Star count, star appear count and level completed count all read as 0 when unset.
            return this.Get<int>(GetStarCountKey());
        }

        public void SetStarCount(int currentCount)
        {
            this.Set<int>(GetStarCountKey(), currentCount);
        }

        protected virtual string GetStarAppearCountKey()
        {
            return "star_appear_count";
        }

        public int GetStarAppearCount()
        {
            return this.Get<int>(GetStarAppearCountKey());
        }

        public void SetStarAppearCount(int currentCount)
        {
            this.Set<int>(GetStarAppearCountKey(), currentCount);
        }

        protected virtual string GetLevelCompletedCountKey()
        {
            return "level_completed_count";
        }

        public int GetLevelCompletedCount()
        {
            return this.Get<int>(GetLevelCompletedCountKey());
        }

        public void SetLevelCompletedCount(int currentCount)
        {
            this.Set<int>(GetLevelCompletedCountKey(), currentCount);
        }

        protected virtual string GetCollectStarEventKey()
        {
            return "collect_star_event";
        }

        public bool GetCollectStarEvent()
        {
            // Unset reads as false.
            return this.Get<bool>(GetCollectStarEventKey());
        }

        public void SetCollectStarEvent(bool flag)
        {
            this.Set<bool>(GetCollectStarEventKey(), flag);
        }

        protected virtual string GetCoinCountKey()
        {
            return "coin_count";
        }

        public int GetCoinCount(int defaultValue)
        {
            // The default comes from the caller, so each call site picks the starting coin count.
            return this.Get<int>(GetCoinCountKey(), defaultValue);
        }

        public void SetCoinCount(int value)
        {
            this.Set<int>(GetCoinCountKey(), value);
        }

        protected virtual string GetBonusesSettingsKey()
        {
            return "bonus_player_settings";
        }

        public BonusPlayerSettings[] GetBonusesSettings()
        {
            // Same rule as the booster array: null when the key is missing.
            return Get<BonusPlayerSettings[]>(GetBonusesSettingsKey());
        }

        public void SetBonusesSettings(BonusPlayerSettings[] value)
        {
            Set<BonusPlayerSettings[]>(GetBonusesSettingsKey(), value);
        }

        public bool GetFirstEvent()
        {
            return this.Get<bool>(GetFirstEventKey(), false);
        }

        /// <summary>
        /// Only ever writes true; nothing in this class sets it back to false, and the first star
        /// event and full game status follow the same one-way rule.
        /// </summary>
        public void SetFirstEvent()
        {
            this.Set<bool>(GetFirstEventKey(), true);
        }

        protected virtual string GetFirstEventKey()
        {
            return "first_event";
        }

        public bool GetFirstStarEvent()
        {
            return this.Get<bool>(GetFirstStarEventKey(), false);
        }

        public void SetFirstStarEvent()
        {
            this.Set<bool>(GetFirstStarEventKey(), true);
        }

        protected virtual string GetFirstStarEventKey()
        {
            return "first_Star";
        }

        protected virtual string GetPackCollectorSettingsKey()
        {
            return "packs_settings";
        }

        public LevelPacksCollector.Settings GetPackCollectorSettings()
        {
            // No default is passed, so a missing key returns default(T) for
            // LevelPacksCollector.Settings.
            return Get<LevelPacksCollector.Settings>(GetPackCollectorSettingsKey());
        }

        public void SetPackCollectorSettings(LevelPacksCollector.Settings value)
        {
            Set<LevelPacksCollector.Settings>(GetPackCollectorSettingsKey(), value);
        }

        public List<int> GetLevelOpenChestList()
        {
            // When present, the stored list itself comes back; otherwise a new empty list that is
            // not yet in the table.
            return Get<List<int>>(GetLevelOpenChestKey(), new List<int>());
        }

        public void SetLevelOpenChest(int level)
        {
            // Contains stops duplicates. Set is still needed: on first use the list is the fresh
            // one from GetLevelOpenChestList and only this call puts it in the table. Example: no
            // key, level 5 stores [5]; calling again with 5 writes nothing.
            List<int> openChestList = GetLevelOpenChestList();
            if (!openChestList.Contains(level))
            {
                openChestList.Add(level);
                Set<List<int>>(GetLevelOpenChestKey(), openChestList);
            }
        }

        protected virtual string GetLevelOpenChestKey()
        {
            return "levels_open_chest";
        }

        public LevelCompletedManager.LevelCompletedManager.Settings GetLevelCompletedSettings()
        {
            // The type argument is inferred from the default, so the stored value must be exactly
            // this settings type or the fresh default comes back.
            return Get(GetGetLevelCompletedSettingsKey(),
                new LevelCompletedManager.LevelCompletedManager.Settings());
        }

        public void SetLevelCompletedSettings(LevelCompletedManager.LevelCompletedManager.Settings value)
        {
            Set(GetGetLevelCompletedSettingsKey(), value);
        }

        public PuzzleManager.PuzzleManager.Settings GetPuzzleSettings()
        {
            return Get(GetGetPuzzleSettings(),
                new PuzzleManager.PuzzleManager.Settings());
        }

        public void SetPuzzleSettings(PuzzleManager.PuzzleManager.Settings value)
        {
            Set(GetGetPuzzleSettings(), value);
        }

        public AchievementManager.AchievementManager.Settings GetAchievementsSettings()
        {
            return Get(GetGetAchievementsSettings(),
                new AchievementManager.AchievementManager.Settings());
        }

        public void SetAchievementsSettings(AchievementManager.AchievementManager.Settings value)
        {
            Set(GetGetAchievementsSettings(), value);
        }

        // cabinet

        public CabinetManager.Settings GetCabinetSettings()
        {
            // A missing key gives a fresh CabinetManager.Settings that is not stored until
            // SetCabinetSettings runs.
            return Get(GetGetCabinetSettings(),
                new CabinetManager.Settings());
        }

        public void SetCabinetSettings(CabinetManager.Settings value)
        {
            Set(GetGetCabinetSettings(), value);
        }


        //full game

        public bool GetFullGameStatus()
        {
            // Unset reads as false.
            return this.Get<bool>(GetFullGameStatusKey(), false);
        }

        public void SetFullGameStatus()
        {
            this.Set<bool>(GetFullGameStatusKey(), true);
        }

        protected virtual string GetFullGameStatusKey()
        {
            return "fullgame";
        }

        protected virtual string GetGetLevelCompletedSettingsKey()
        {
            // Existing entries are found only by this exact string, character for character, so
            // changing it leaves values saved under the old key unreachable.
            return "level_сompleted";
        }

        protected virtual string GetGetPuzzleSettings()
        {
            // Same rule: any change to this string orphans puzzle settings saved under it.
            return "puzzle_сompleted";
        }


        protected virtual string GeFirstLaunchTimeKey()
        {
            return "first_launch_time";
        }

        public DateTime GetFirstGameLaunchTime()
        {
            // DateTime.MinValue is returned when no launch time has been stored.
            return Get<DateTime>(GeFirstLaunchTimeKey(), DateTime.MinValue);
        }

        public void SetFirstGameLaunchTime(DateTime value)
        {
            Set(GeFirstLaunchTimeKey(), value);
        }
        protected virtual string GetGetAchievementsSettings()
        {
            // Achievements and cabinet settings each keep a whole settings object under one fixed
            // key.
            return "achievements";
        }

        protected virtual string GetGetCabinetSettings()
        {
            return "cabinet";
        }

        protected virtual string GetBoosterUnlockedKey(int level)
        {
            // One flag per level. Example: level 12 gives "booster_unlocked_12"; it reads false
            // until SetIsBoosterAlreadyUnlocked stores true, and nothing here clears it.
            return string.Format("booster_unlocked_{0}", level);
        }

        public bool GetIsBoosterAlreadyUnlocked(int level)
        {
            return Get<bool>(GetBoosterUnlockedKey(level));
        }

        public void SetIsBoosterAlreadyUnlocked(int level)
        {
            Set(GetBoosterUnlockedKey(level), true);
        }

        protected virtual string GetTutorialVisibledKey(string id)
        {
            // The id is appended as is: "intro" gives "tutorial_visibled_intro", and a null id
            // concatenates as empty, giving "tutorial_visibled_".
            return "tutorial_visibled_" + id;
        }

        public bool GetIsTutorialAlreadyVisible(string id)
        {
            return Get<bool>(GetTutorialVisibledKey(id));
        }

        public void SetIsTutorialAlreadyVisible(string id)
        {
            Set(GetTutorialVisibledKey(id), true);
        }

        protected virtual string GetFullscreenKey()
        {
            return "fullscreen";
        }

        protected virtual string GetGamepadKey()
        {
            return "gamepad";
        }

        public bool GetFullscreen()
        {
            // Fullscreen reads true when unset, while gamepad and custom cursor read false.
            return Get<bool>(GetFullscreenKey(), true);
        }

        public void SetFullscreen(bool flag)
        {
            Set(GetFullscreenKey(), flag);
        }

        public bool GetGamepad()
        {
            return Get<bool>(GetGamepadKey(), false);
        }

        public void SetGamepad(bool flag)
        {
            Set(GetGamepadKey(), flag);
        }

        protected virtual string GetCustomCursorKey()
        {
            return "custom_cursor";
        }

        public bool GetCustomCursor()
        {
            // Unset reads as false, so the custom cursor stays off until SetCustomCursor(true)
            // runs.
            return Get<bool>(GetCustomCursorKey(), false);
        }

        public void SetCustomCursor(bool flag)
        {
            Set(GetCustomCursorKey(), flag);
        }
    }
}
