/*
 * Keeps each profile's puzzle progress in a Settings object loaded from the active save storage at
 * construction. That progress covers collected pieces per level, completed chapters and saved
 * piece layouts. Every lookup goes through GetProfileInfo, which creates a profile entry on first
 * use. Most methods that change data write the whole Settings back to storage at once, and Dispose
 * writes it again. Collecting a piece or asking whether a chapter is complete fires achievement
 * signals again, based on the number of collected levels. Gamepad signals toggle a cursor flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.SocialPlatformManager.Signals;
using Zenject;

namespace Game.Managers.PuzzleManager
{
    public class PuzzleManager: IDisposable
    {
        private readonly Game.Managers.SaveManager.Interfaces.ISaveManager _saveManager;

        private readonly Settings _settings;

        private readonly SignalBus _signalBus;
        /// <summary>
        /// True while a gamepad is attached, as reported by the two subscribed signals.
        /// </summary>
        public bool IsCursorEnabled;

        public PuzzleManager(Game.Managers.SaveManager.Interfaces.ISaveManager saveManager, SignalBus signalBus)
        {
            _saveManager = saveManager;
            _signalBus = signalBus;
            // A missing storage or missing stored settings leaves an empty Settings, so every
            // profile starts with no progress.
            _settings = _saveManager.GetActiveStorage()?.GetPuzzleSettings() ?? new Settings();
            _signalBus.Subscribe<GamepadIsAtachedSignal>(OnGamepadAttached);
            _signalBus.Subscribe<GamepadDisconnectSignal>(OnGamepadDisconnected);
        }

        private void OnGamepadAttached()
        {
            IsCursorEnabled = true;
        }

        private void OnGamepadDisconnected()
        {
            IsCursorEnabled = false;
        }

        /// <summary>
        /// Disposal writes the settings once more, because Zenject disposes IDisposable singletons
        /// with their container.
        /// </summary>
        public void Dispose()
        {
            _saveManager.GetActiveStorage().SetPuzzleSettings(_settings);
        }

        public bool IsLevelGetPuzzlePart(string profileName, int level)
        {
            var profileInfo = GetProfileInfo(profileName);
            // Does not save and does not fire achievements; it only reads the stored level entry.
            return profileInfo.PuzzleLevelData.ContainsKey(level) && profileInfo.PuzzleLevelData[level].IsPuzzle;
        }

        public int GetPuzzleCollectedCount(string profileName)
        {
            var profileInfo = GetProfileInfo(profileName);
            if (_settings == null || profileInfo == null) return 0;
            // Counts every recorded level entry for the profile, not only those with IsPuzzle set.
            return profileInfo.PuzzleLevelData.Count;
        }

        public void SetPuzzleCompleted(string profileName, int chapter)
        {
            var profileInfo = GetProfileInfo(profileName) ?? new ProfileInfo(profileName);
            if (profileInfo.PuzzleCompletedData.ContainsKey(chapter))
                profileInfo.PuzzleCompletedData[chapter] = true;
            else
            {
                profileInfo.PuzzleCompletedData.Add(chapter, true);
                _settings.PuzzlesData.Add(profileInfo);
            }

            _saveManager.GetActiveStorage().SetPuzzleSettings(_settings);
        }

        /// <summary>
        /// Also runs CheckPuzzleAchievements. Completion means the chapter key is present, whatever
        /// its stored bool value is.
        /// </summary>
        public bool IsPuzzleCompleted(string profileName, int chapter)
        {
            var profileInfo = GetProfileInfo(profileName);
            if (profileInfo == null)
            {
                profileInfo = new ProfileInfo(profileName);
            }

            CheckPuzzleAchievements(profileName);

            return profileInfo.PuzzleCompletedData.ContainsKey(chapter);
        }

        /// <summary>
        /// Counts collected levels whose Chapter matches. Example: level 3 and level 5 in chapter 1
        /// plus level 9 in chapter 2 give 2 for chapter 1.
        /// </summary>
        public int GetPuzzleCompleteToChapters(string profileName, int chapter)
        {
            var profileInfo = GetProfileInfo(profileName);
            var levels = new ArrayList();

            if (profileInfo != null)
                foreach (var data in profileInfo.PuzzleLevelData)
                {
                    var endGameChapter = data.Value;
                    if (endGameChapter.Chapter == chapter) levels.Add(data);
                }

            return levels.Count;
        }

        public void CollectPuzzleOnLevel(int level, string profileName)
        {
            // The chapter comes from the storage's current chapter, not from the caller.
            var currentChapter = _saveManager.GetActiveStorage().GetCurrentChapter();
            SetProfilePuzzleLevelInfo(
                profileName,
                new PuzzleLevelInfo {Level = level, Chapter = currentChapter, IsPuzzle = true});

            CheckPuzzleAchievements(profileName);

            _saveManager.GetActiveStorage().SetPuzzleSettings(_settings);
        }

        /// <summary>
        /// The thresholds add up, so 12 collected levels fire both first_puzzle and puzzles_10.
        /// Every call fires again every threshold already reached.
        /// </summary>
        private void CheckPuzzleAchievements(string profileName)
        {
            int puzzleLvlsCollected = GetPuzzleCollectedCount(profileName);
           
            if (puzzleLvlsCollected >= 1)
            {
                _signalBus.Fire(new AchievementProgressedSignal()
                {
                    Event = "first_puzzle"
                });
            }
            if (puzzleLvlsCollected >= 10)
            {
                _signalBus.Fire(new AchievementProgressedSignal()
                {
                    Event = "puzzles_10"
                });
            }
            if (puzzleLvlsCollected >= 20)
            {
                _signalBus.Fire(new AchievementProgressedSignal()
                {
                    Event = "puzzles_20"
                });
            }
            if (puzzleLvlsCollected >= 40)
            {
                _signalBus.Fire(new AchievementProgressedSignal()
                {
                    Event = "puzzles_40"
                });
            }
        }

        /// <summary>
        /// Replaces any layout already saved for the level, then saves.
        /// </summary>
        public void SavePuzzlePartPosition(Hashtable table, string profileName, int level)
        {
            var profileInfo = GetProfileInfo(profileName) ?? new ProfileInfo(profileName);
            if (profileInfo.PuzzlePartsPositions.ContainsKey(level))
                profileInfo.PuzzlePartsPositions[level] = table;
            else
            {
                profileInfo.PuzzlePartsPositions.Add(level, table);
                _settings.PuzzlesData.Add(profileInfo);
            }

            _saveManager.GetActiveStorage().SetPuzzleSettings(_settings);
        }

        /// <summary>
        /// Matches names exactly. A profile that is not found is created and appended first, so the
        /// result is never null. A later save then keeps even an empty profile.
        /// </summary>
        public ProfileInfo GetProfileInfo(string profileName)
        {
            if (_settings.PuzzlesData.Find(x => x.ProfileName == profileName) == null)
                _settings.PuzzlesData.Add(new ProfileInfo(profileName));
            return _settings.PuzzlesData.Find(x => x.ProfileName == profileName);
        }

        /// <summary>
        /// Overwrites an existing level entry and returns; it never saves, so the caller must save.
        /// </summary>
        public void SetProfilePuzzleLevelInfo(string profileName, PuzzleLevelInfo levelInfo)
        {
            var profileInfo = GetProfileInfo(profileName) ?? new ProfileInfo(profileName);
            if (profileInfo.PuzzleLevelData.ContainsKey(levelInfo.Level))
            {
                profileInfo.PuzzleLevelData[levelInfo.Level] = levelInfo;
                return;
            }

            profileInfo.PuzzleLevelData.Add(levelInfo.Level, levelInfo);
            _settings.PuzzlesData.Add(profileInfo);
        }

        public bool CheckPuzzleCollectedOnLevel(string profileName, int level)
        {
            var profileInfo = GetProfileInfo(profileName) ?? new ProfileInfo(profileName);
            return profileInfo.PuzzleLevelData.ContainsKey(level);
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException when no layout exists for the level,
        /// so check isPartPositionContainsKey first.
        /// </summary>
        public Hashtable GetPositionTable(string profileName, int level)
        {
            var profileInfo = GetProfileInfo(profileName);
            return profileInfo.PuzzlePartsPositions[level];
        }

        public bool isPartPositionContainsKey(string profileName, int level)
        {
            var profileInfo = GetProfileInfo(profileName);
            return profileInfo.PuzzlePartsPositions.ContainsKey(level);
        }

        [Serializable]
        public class Settings
        {
            public List<ProfileInfo> PuzzlesData = new List<ProfileInfo>();
        }

        [Serializable]
        public class ProfileInfo
        {
            /// <summary>
            /// All three dictionaries are keyed by a chapter number or a level number: completion
            /// per chapter, collected piece per level and piece layout per level.
            /// </summary>
            public Dictionary<int, bool> PuzzleCompletedData = new Dictionary<int, bool>();
            public Dictionary<int, PuzzleLevelInfo> PuzzleLevelData = new Dictionary<int, PuzzleLevelInfo>();
            public Dictionary<int, Hashtable> PuzzlePartsPositions = new Dictionary<int, Hashtable>();

            public ProfileInfo(string profileName)
            {
                ProfileName = profileName;
            }

            public string ProfileName { get; }
        }

        [Serializable]
        public class PuzzleLevelInfo
        {
            public int Chapter;
            public bool IsPuzzle;
            public int Level;
        }
    }
}
