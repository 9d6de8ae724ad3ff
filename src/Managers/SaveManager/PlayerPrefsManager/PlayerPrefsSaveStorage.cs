/*
 * Serializable storage that reuses FileSaveStorage and supplies a fixed key string for each kind
 * of stored value, such as the current level, music and sound switches, lives, coins, boosters and
 * bonuses.
 */
using System;
using Game.Managers.SaveManager.FileManager;

namespace Game.Managers.SaveManager.PlayerPrefsManager
{
    [Serializable]
    public class PlayerPrefsSaveStorage : FileSaveStorage
    {
        /// <summary>
        /// Each override returns a constant, so the same value is addressed with the same key on
        /// every call and in every run.
        /// </summary>
        protected override string GetCurrentLevelKey()
        {
            return "current_lvl";
        }

        protected override string GetFailLevelCountKey(int level)
        {
            // One key per level is built by appending the number: level 3 gives lvl_fail_count_3,
            // which keeps each level's fail count apart.
            return $"lvl_fail_count_{level}";
        }

        protected override string GetMusicEnabledKey()
        {
            return "music";
        }

        protected override string GetSoundEnabledKey()
        {
            return "sound";
        }
        
        protected override string GetLocalizationAssetIdKey()
        {
            return "localization";
        }

        protected override string GetLastPlayingTimeKey()
        {
            return "last_time";
        }

        protected override string GetLastLifeCountKey()
        {
            return "count_life";
        }
        
        protected override string GetStateLifeManagerKey()
        {
            return "state_lm";
        }
        
        protected override string GetLastGameStateKey()
        {
            return "last_state";
        }
        
        protected override string GetBoostersSettingsKey()
        {
            return "boosters";
        }
        
        protected override string GetCoinCountKey()
        {
            return "coin_count";
        }
        
        protected override string GetBonusesSettingsKey()
        {
            return "bonus";
        }
        
    }
}
