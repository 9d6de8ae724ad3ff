/*
 * Records each profile's best result per level, answers queries about those records, and persists
 * them through the active save storage. All data lives in one Settings object, which is loaded in
 * the constructor and written back on every completion and on Dispose. Profiles are found by name
 * in its list, and each profile maps level numbers to a LevelInfo. LevelCompleted is the write
 * path: it inserts or merges the result, fires the achievement signals, then fires
 * LevelCompletedSignal, then saves. Turning dev mode off can send the level settings back to the
 * completed count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Helpers.Signals;
using Game.Managers.GameManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.SocialPlatformManager.Signals;
using Zenject;

namespace Game.Managers.LevelCompletedManager 
{
    public class LevelCompletedManager : IInitializable, IDisposable
    {
        private readonly GameManager.GameManager _gameManager;
        private readonly ISaveManager _saveManager;
        /// <summary>
        /// The single shared record of all profiles. Every query and update reads or changes this
        /// instance, and this is the object that gets saved.
        /// </summary>
        private readonly Settings _settings;
        private readonly SignalBus _signalBus;

        public LevelCompletedManager(ISaveManager saveManager, SignalBus signalBus, GameManager.GameManager gameManager)
        {
            _gameManager = gameManager;
            _saveManager = saveManager;
            _signalBus = signalBus;
            // Falls back to an empty record when there is no active storage or the storage holds
            // none, so _settings is non-null from here on.
            _settings = _saveManager.GetActiveStorage()?.GetLevelCompletedSettings() ?? new Settings();
        }

        public void Dispose()
        {
            // Saves the in-memory record before unsubscribing. This requires an active storage to
            // still exist at teardown.
            _saveManager.GetActiveStorage().SetLevelCompletedSettings(_settings);
            _signalBus.Unsubscribe<DevModeChangedSignal>(OnDevModeChanged);
        }

        public void Initialize()
        {
            _signalBus.Subscribe<DevModeChangedSignal>(OnDevModeChanged);
        }

        /// <summary>
        /// Returns the best star count stored for the level, or 0 when the profile or the level has
        /// no record.
        /// </summary>
        public int IsLevelGetStar(string profileName, int level)
        {
            ProfileInfo profileInfo = GetProfileInfo(profileName);

            if (profileInfo == null || !profileInfo.ProfileData.ContainsKey(level))
            {
                return 0;
            }

            return profileInfo.ProfileData[level].IsStar;
        }

        public int GetLevelCompletedCount(string profileName)
        {
            var profileInfo = GetProfileInfo(profileName);

            if (_settings == null || profileInfo == null)
            {
                return 0;
            }

            // There is one entry per distinct level key, so replaying the same level does not
            // raise the count.
            return profileInfo.ProfileData.Count;
        }

        /// <summary>
        /// Counts this profile's recorded levels whose stored chapter equals the argument. The
        /// chapter is taken at first completion and is not updated by later replays.
        /// </summary>
        public int GetLevelCompliteToChapters(string profileName, int chapters)
        {
            var profileInfo = GetProfileInfo(profileName);
            ArrayList matchList = new ArrayList();

            if (profileInfo != null)
            {
                foreach (KeyValuePair<int, LevelInfo> item in profileInfo.ProfileData)
                {
                    if (item.Value.Chapter == chapters)
                    {
                        matchList.Add(item);
                    }
                }
            }

            return matchList.Count;
        }

        /// <summary>
        /// Merges a run into the profile. A first completion stores every field; later runs keep
        /// the best of each: more stars, lower time, higher score.
        /// </summary>
        public void LevelCompleted(int level, int isStar, int isScore, string profileName, float time)
        {
            ProfileInfo profileInfo = GetProfileInfo(profileName);
            int chapter = _saveManager.GetActiveStorage().GetCurrentChapter();

            if (profileInfo == null || !profileInfo.ProfileData.ContainsKey(level))
            {
                SetProfileLevelInfo(profileName, new LevelInfo
                {
                    Level  = level,
                    IsStar = isStar,
                    Score  = isScore,
                    Time   = time,
                    Chapter = chapter
                });
            }
            else
            {
                // Example: a stored record of 2 stars, time 40, score 100 merged with a run of 3,
                // 45, 90 becomes 3 stars, time 40, score 100.
                if (profileInfo.ProfileData[level].IsStar < isStar)
                {
                    profileInfo.ProfileData[level].IsStar = isStar;
                }

                float lastTime = profileInfo.ProfileData[level].Time;

                if (time < lastTime)
                {
                    profileInfo.ProfileData[level].Time = time;
                }

                if (profileInfo.ProfileData[level].Score < isScore)
                {
                    profileInfo.ProfileData[level].Score = isScore;
                }
            }

            // Runs after the record is updated, so CheckCompliteLevel inside it sees the level
            // just finished. Achievements use this run's stars, not the stored best.
            CheckLevelAchievements(level, isStar, profileName);
            
            _signalBus.Fire(new LevelCompletedSignal()
            {
                Level = level,
                Stars = isStar,
            });
            // Persists on every completion, not only on Dispose.
            _saveManager.GetActiveStorage().SetLevelCompletedSettings(_settings);
        }

        /// <summary>
        /// When dev mode is switched off and the current level is beyond the number of completed
        /// levels, fires LevelSettingsUpdatedSignal carrying the completed count. Example: current
        /// level 12 with 8 completed fires Level = 8. With no active storage, currentLevel is null
        /// and the comparison is false.
        /// </summary>
        public void OnDevModeChanged(DevModeChangedSignal signal)
        {
            var profile = _saveManager.GetActiveStorageReference().DisplayName;

            if (signal.Flag == false)
            {
                var currentLevel = _saveManager.GetActiveStorage()?.GetCurrentLevel();
                var completedCount =
                        GetLevelCompletedCount(profile);

                if (currentLevel > completedCount)
                {
                    _signalBus.Fire(new LevelSettingsUpdatedSignal() { Level = GetLevelCompletedCount(profile) });
                }
            }
        }

        /// <summary>
        /// Linear search by name. List.Find returns null when no profile matches; every caller
        /// checks for null or substitutes a throwaway empty profile.
        /// </summary>
        public ProfileInfo GetProfileInfo(string profileName)
        {
            return _settings.CompletedLevel.Find(x => x.ProfileName == profileName);
        }

        /// <summary>
        /// Sums the best score kept for each level; returns 0 for an unknown profile.
        /// </summary>
        public int GetAllProfileScore(string profileName)
        {
            var profileInfo = GetProfileInfo(profileName);
            int allScore = 0;
            if (profileInfo != null)
            {
                foreach (KeyValuePair<int, LevelInfo> item in profileInfo.ProfileData)
                {
                    allScore += item.Value.Score;
                }
            }

            return allScore;
        }

        /// <summary>
        /// Stores or replaces the level entry. A new profile gets its entry first and is then
        /// appended to the list. Contains compares references, so a profile returned by
        /// GetProfileInfo is not added twice. The replace branch can return early because a profile
        /// that already holds the key is already listed.
        /// </summary>
        public void SetProfileLevelInfo(string profileName, LevelInfo levelInfo)
        {
            ProfileInfo profileInfo = GetProfileInfo(profileName) ?? new ProfileInfo(profileName);

            if (profileInfo.ProfileData.ContainsKey(levelInfo.Level))
            {
                profileInfo.ProfileData[levelInfo.Level] = levelInfo;
                return;
            }

            profileInfo.ProfileData.Add(levelInfo.Level, levelInfo);
            if (!_settings.CompletedLevel.Contains(profileInfo))
            {
                _settings.CompletedLevel.Add(profileInfo);
            }
        }

        /// <summary>
        /// Sets the flag only on an existing level entry. For an unknown profile the new
        /// ProfileInfo is empty and is discarded, so nothing changes.
        /// </summary>
        public void SetLevelInfoFXMapActivity(string profileName, int level, bool key)
        {
            ProfileInfo profileInfo = GetProfileInfo(profileName) ?? new ProfileInfo(profileName);

            if (profileInfo.ProfileData.ContainsKey(level))
            {
                profileInfo.ProfileData[level].FxMapActivity = key;
            }
        }
        
        /// <summary>
        /// Returns false unless the level is recorded and its flag is set.
        /// </summary>
        public bool GetLevelInfoFXMapActivity(string profileName, int level)
        {
            ProfileInfo profileInfo = GetProfileInfo(profileName) ?? new ProfileInfo(profileName);

            return profileInfo.ProfileData.ContainsKey(level) && profileInfo.ProfileData[level].FxMapActivity;
        }

        /// <summary>
        /// Returns true when the profile has any record for the level.
        /// </summary>
        public bool CheckCompliteLevel(string profileName, int level)
        {
            ProfileInfo profileInfo = GetProfileInfo(profileName) ?? new ProfileInfo(profileName);

            return profileInfo.ProfileData.ContainsKey(level);
        }

        /// <summary>
        /// Maps level keys to achievement events: case 0 fires level_1 and case 9 fires level_10.
        /// Once level 58 is recorded, open_all_doors with Count 10 fires on every completion.
        /// Finishing level 58 itself therefore fires it twice, once here and once from the switch.
        /// </summary>
        private void CheckLevelAchievements(int level, int stars, string profileName)
        {
            if (CheckCompliteLevel(profileName, 58))
            {
                _signalBus.Fire(new AchievementProgressedSignal { Event = "open_all_doors", Count = 10 });
            }
            switch (level)
            {
                case 0:
                    _signalBus.Fire(new AchievementProgressedSignal { Event = "level_1" });
                    break;
                case 9:
                    _signalBus.Fire(new AchievementProgressedSignal { Event = "level_10" });
                    break;
                case 14:
                    _signalBus.Fire(new AchievementProgressedSignal { Event = "break_all_portals" });
                    _signalBus.Fire(new AchievementProgressedSignal { Event = "chapter_1" });
                    break;
                case 29:
                    _signalBus.Fire(new AchievementProgressedSignal { Event = "chapter_2" });
                    break;
                case 44:
                    _signalBus.Fire(new AchievementProgressedSignal { Event = "chapter_3" });
                    break;
                case 58:
                    _signalBus.Fire(new AchievementProgressedSignal { Event = "open_all_doors", Count = 10 });
                    break;
                case 59:
                    _signalBus.Fire(new AchievementProgressedSignal { Event = "kill_all_minions" });
                    _signalBus.Fire(new AchievementProgressedSignal { Event = "chapter_4" });
                    break;
                case 78:
                    _signalBus.Fire(new AchievementProgressedSignal { Event = "chapter_5" });
                    break;
            }

            // Any three-star run on any level fires all three star events, with no Count set.
            if (stars == 3)
            {
                _signalBus.Fire(new AchievementProgressedSignal { Event = "level_3stars" });
                _signalBus.Fire(new AchievementProgressedSignal { Event = "level_10_3stars" });
                _signalBus.Fire(new AchievementProgressedSignal { Event = "level_30_3stars" });
            }
        }

        /// <summary>
        /// Serialized root of the saved record, holding one ProfileInfo per profile name.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public List<ProfileInfo> CompletedLevel = new List<ProfileInfo>();

        }

        /// <summary>
        /// Per-profile results keyed by level number; each LevelInfo stores its own Level, which
        /// matches its key.
        /// </summary>
        [Serializable]
        public class ProfileInfo
        {
            public Dictionary<int, LevelInfo> ProfileData = new Dictionary<int, LevelInfo>();

            public ProfileInfo(string profileName)
            {
                ProfileName = profileName;
            }
            public string ProfileName { get; }
        }

        /// <summary>
        /// Best results for one level: IsStar is the highest star count, Time the lowest time,
        /// Score the highest score. Chapter is fixed at first completion.
        /// </summary>
        [Serializable]
        public class LevelInfo
        {
            public int Level;
            public int IsStar;
            public int Score;
            public float Time;
            public int Chapter;
            public bool FxMapActivity;
           
        }
    }
}
