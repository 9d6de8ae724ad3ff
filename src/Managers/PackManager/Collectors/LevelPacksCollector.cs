/*
 * Manages which numbered level packs are on the device, keyed by pack number in _levelPacks.
 * Initialize restores the saved pack list, or seeds pack 1, and loads each pack through the
 * offline loader. Later, level or menu changes request the current or next pack through the online
 * loader and drop the one before it. TryLoadLevelPack and TryLoadNextLevelPack verify checksums on
 * revalidated packs before reporting a pack ready, and the scene and settings lookups search every
 * tracked pack. Each LoadedLevelPackSignal triggers SaveSettings, which stores the surviving pack
 * settings so the next Initialize can reload them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Helpers;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.PackManager.Interfaces;
using Game.Managers.PackManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using static Game.Managers.VersionManager.VersionManagerInstaller;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Managers.PackManager.Collectors
{
    public class LevelPacksCollector : IPackCollector, ILevelSettingsProvider, IInitializable, IDisposable
    {
        /// <summary>
        /// Saved state: the packs to restore and whether a load of every pack was under way.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public bool IsLoadingAllLevelPack;
            public LevelPack.Settings[] PackSettings;

            public Settings(LevelPack.Settings[] packSettings)
            {
                PackSettings = packSettings;
                IsLoadingAllLevelPack = false;
            }
        }

        private readonly Dictionary<int, LevelPack> _levelPacks = new Dictionary<int, LevelPack>();

        private readonly LevelPack.Factory _levelPackFactory;
        private readonly LevelPackVerificator _levelPackVerificator;
        private readonly PackLoaderOnlineService _packLoaderOnlineService;
        private readonly PackLoaderOfflineService _packLoaderOfflineService;
        private readonly ISaveManager _saveManager;
        private readonly SignalBus _signalBus;

        /// <summary>
        /// Used only as the single entry of _ignoreRemovePack.
        /// </summary>
        private const int IsDefaultLoaded = 1;
        /// <summary>
        /// Pack 1 is the default pack; on first run it is the only entry seeded from it, and it
        /// is never removed from the device.
        /// </summary>
        private int[] _ignoreRemovePack = new int[] {IsDefaultLoaded};

        private Settings _settings;

        /// <summary>
        /// Total pack count, injected as CountPack; valid pack numbers run from 1 to this value.
        /// </summary>
        private readonly int _countPack;
        /// <summary>
        /// Levels per pack, injected as LengthPack; pack i covers levels (i-1)*length through
        /// i*length-1.
        /// </summary>
        private readonly int _lengthPack;
        private readonly GameVersion _version;

        public LevelPacksCollector(LevelPack.Factory levelPackFactory, PackLoaderOnlineService packLoaderOnlineService,
            PackLoaderOfflineService packLoaderOfflineService, ISaveManager saveManager,
            LevelPackVerificator levelPackVerificator, SignalBus signalBus, [Inject(Id = "CountPack")] int countPack,
            [Inject(Id = "LengthPack")] int lengthPack, GameVersion version)
        {
            _levelPackFactory = levelPackFactory;
            _levelPackVerificator = levelPackVerificator;
            _packLoaderOnlineService = packLoaderOnlineService;
            _packLoaderOfflineService = packLoaderOfflineService;
            _saveManager = saveManager;
            _signalBus = signalBus;
            _countPack = countPack;
            _lengthPack = lengthPack;
            _version = version;
        }

        public void Initialize()
        {
            // Missing storage and missing saved settings both fall back to pack 1 at the current
            // game version, read from streaming assets except in the editor.
            _settings = _saveManager.GetActiveStorage()?.GetPackCollectorSettings() ?? new Settings(new[]
            {
                new LevelPack.Settings
                {
                    Number = _ignoreRemovePack[0],
                    Version = _version.Version,
                    IsStreamingAssets = !Application.isEditor
                }
            });

            Debug.Log("Current levelpacks:");
            _settings.PackSettings.ForEach(x =>
                Debug.Log($"{x.Number} {x.Version} {x.IsStreamingAssets} {x.MainCheckSum} {x.SettingsCheckSum}"));

            // Dictionary.Add throws if the saved list names the same pack number twice.
            foreach (var packSetting in _settings.PackSettings)
            {
                var levelPack = _levelPackFactory.Create(packSetting.Number, packSetting.Version,
                    packSetting.IsStreamingAssets);
                _packLoaderOfflineService.Load(levelPack);
                _levelPacks.Add(packSetting.Number, levelPack);

                Debug.Log($"Load #{packSetting.Number} pack local");
            }

            // Resumes a full load that was still in progress when settings were last saved.
            if (_settings.IsLoadingAllLevelPack)
            {
                LoadAllLevelPacks();
            }

            _signalBus.Subscribe<LoadedLevelPackSignal>(SaveSettings);
            _signalBus.Subscribe<LevelSettingsUpdatedSignal>(OnLevelSettingsUpdated);
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<LoadedLevelPackSignal>(SaveSettings);
        }

        private void LoadPack(int numberPack)
        {
            // Numbers outside 1 to the pack count (-1 for a level past the last pack) and packs
            // already tracked are ignored, so repeated calls are harmless.
            if (numberPack < 1 || numberPack > _countPack || _levelPacks.ContainsKey(numberPack)) return;

            var levelPack = _levelPackFactory.Create(numberPack, _version.Version, false);
            _packLoaderOnlineService.Load(levelPack);
            _levelPacks.Add(numberPack, levelPack);

            Debug.Log($"Load #{numberPack} pack online");
        }

        /// <summary>
        /// Asks the online loader to delete the pack data, unloads the pack, then forgets it.
        /// Untracked numbers and pack 1 are skipped.
        /// </summary>
        private void RemovePack(int numberPack)
        {
            if (_levelPacks.ContainsKey(numberPack) && !_ignoreRemovePack.Contains(numberPack))
            {
                var levelPack = _levelPacks[numberPack];
                _packLoaderOnlineService?.Remove(levelPack);
                levelPack.Unload();
                _levelPacks.Remove(levelPack.Setting.Number);

                Debug.Log($"Remove #{numberPack} pack from device");
            }
        }

        /// <summary>
        /// Linear search over the pack ranges. With 10 levels per pack, levels 0 and 9 give 1 and
        /// level 23 gives 3. A negative level, or one at or past count*length, gives -1.
        /// </summary>
        private int GetLevelPackNumberForLevel(int level)
        {
            for (var i = 1; i <= _countPack; i++)
            {
                if (level >= ((i - 1) * _lengthPack) && level < (i * _lengthPack))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Works like TryLoadLevelPack on the stored current level, with one difference. A tracked
        /// pack that is not revalidated falls through to LoadPack, which ignores it as already
        /// tracked, and Load is returned instead of Complete.
        /// </summary>
        public ECheckingPackState TryLoadNextLevelPack()
        {
            var currentLevel = _saveManager.GetActiveStorage().GetCurrentLevel();
            var levelPackNumber = GetLevelPackNumberForLevel(currentLevel);
            if (levelPackNumber > 0)
            {
                if (_levelPacks.ContainsKey(levelPackNumber))
                {
                    var levelPack = _levelPacks[levelPackNumber];
                    if (levelPack.IsRevalidated)
                    {
                        // A failed checksum removes the pack so the following LoadPack can fetch
                        // it again online. For pack 1, which RemovePack keeps, neither call
                        // changes anything and Load is still returned.
                        if (!_levelPackVerificator.CheckLevelPackChecksum(levelPack))
                        {
                            RemovePack(levelPack.Setting.Number);
                        }
                        else
                        {
                            levelPack.Validate();
                            return ECheckingPackState.Complete;
                        }
                    }
                }

                LoadPack(levelPackNumber);
                return ECheckingPackState.Load;
            }

            return ECheckingPackState.None;
        }

        /// <summary>
        /// Returns Complete when the level's pack is tracked and is either not revalidated or
        /// revalidated with a matching checksum. Returns Load when a fresh online load was
        /// requested, and None when the level maps to no pack.
        /// </summary>
        public ECheckingPackState TryLoadLevelPack(int level)
        {
            var levelPackNumber = GetLevelPackNumberForLevel(level);
            if (levelPackNumber > 0)
            {
                if (_levelPacks.ContainsKey(levelPackNumber))
                {
                    var levelPack = _levelPacks[levelPackNumber];
                    if (levelPack.IsRevalidated)
                    {
                        if (!_levelPackVerificator.CheckLevelPackChecksum(levelPack))
                        {
                            RemovePack(levelPack.Setting.Number);
                        }
                        else
                        {
                            levelPack.Validate();
                            return ECheckingPackState.Complete;
                        }
                    }
                    else return ECheckingPackState.Complete;
                }

                LoadPack(levelPackNumber);
                return ECheckingPackState.Load;
            }

            return ECheckingPackState.None;
        }

        /// <summary>
        /// Keeps one pack ahead: if the level's pack is tracked, the next one is requested;
        /// otherwise the level's own pack is. With 10 levels per pack, level 25 (pack 3) requests
        /// pack 4 and drops pack 2. LoadPack ignores numbers past the count.
        /// </summary>
        public void OnLevelSettingsUpdated(LevelSettingsUpdatedSignal signal)
        {
            var currentLevel = signal.Level;
            var levelPackNumber = GetLevelPackNumberForLevel(currentLevel);

            if (_levelPacks.ContainsKey(levelPackNumber))
            {
                LoadPack(levelPackNumber + 1);
            }
            else
            {
                LoadPack(levelPackNumber);
            }

            // Drops the previous pack, unless it is the default one. From pack 1 this wraps around
            // to the last pack. When the level maps to no pack (-1), the number passed is -2 and
            // nothing is removed.
            RemovePack(levelPackNumber == 1 ? _countPack : levelPackNumber - 1);
        }

        /// <summary>
        /// Same prefetch-and-drop step as OnLevelSettingsUpdated, run on entering the menu with the
        /// stored current level.
        /// </summary>
        public void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if (signal.NewGameState == GameState.Menu)
            {
                var currentLevel = _saveManager.GetActiveStorage().GetCurrentLevel();
                var levelPackNumber = GetLevelPackNumberForLevel(currentLevel);

                if (_levelPacks.ContainsKey(levelPackNumber))
                {
                    LoadPack(levelPackNumber + 1);
                }
                else
                {
                    LoadPack(levelPackNumber);
                }

                RemovePack(levelPackNumber == 1 ? _countPack : levelPackNumber - 1);
            }
        }

        /// <summary>
        /// Returns the first non-null request any tracked pack gives for the scene, or null when no
        /// tracked pack has it.
        /// </summary>
        public AsyncOperation GetCurrentScene(string sceneName)
        {
            AsyncOperation resultAsync = null;

            foreach (var levelPack in _levelPacks.Values)
            {
                resultAsync = levelPack.TryGetLevel(sceneName);
                if (resultAsync != null) break;
            }

            return resultAsync;
        }

        /// <summary>
        /// The callback runs only after the asset bundle request completes, and never when no pack
        /// has the level. The asset is passed on as LevelSettings, giving null if it is of another
        /// type.
        /// </summary>
        public void GetLevelSettings(int level, Action<LevelSettings> callback)
        {
            AsyncOperation resultAsync = null;

            foreach (var levelPack in _levelPacks.Values)
            {
                resultAsync = levelPack.TryGetLevelSettings(level);
                if (resultAsync != null) break;
            }

            if (resultAsync == null) return;

            resultAsync.completed += async =>
            {
                var getter = (AssetBundleRequest) async;
                callback.Invoke(getter.asset as LevelSettings);
            };
        }

        public bool ContainsScene(string sceneName)
        {
            return _levelPacks.Values.Any(x => x.ContainsScene(sceneName));
        }

        /// <summary>
        /// Scene names follow the level_&lt;number&gt; pattern; without active storage the name
        /// searched for is just level_.
        /// </summary>
        public bool IsLoadedCurrentLevelPack()
        {
            return _levelPacks.Values.Any(x =>
                x.IsLoad &&
                x.ContainsScene($"level_{_saveManager.GetActiveStorage()?.GetCurrentLevel()}")
            );
        }

        /// <summary>
        /// True only when the number of loaded packs equals the pack count.
        /// </summary>
        public bool IsLoadedAllLevelPacks()
        {
            return _levelPacks.Where(x => x.Value.IsLoad).ToArray().Length == _countPack;
        }

        /// <summary>
        /// True while as many tracked packs as the pack count are loaded or in the Created or
        /// LoadedBundle state, and not all of them are loaded yet.
        /// </summary>
        public bool IsLoadingAllLevelPacks()
        {
            return _levelPacks.Values
                       .Where(x => x.IsLoad ||
                                   x.GetState().Equals(LevelPack.EState.Created) ||
                                   x.GetState().Equals(LevelPack.EState.LoadedBundle))
                       .ToArray()
                       .Length == _countPack &&
                   !IsLoadedAllLevelPacks();
        }

        /// <summary>
        /// LoadPack skips packs already tracked, so only missing ones are requested.
        /// </summary>
        public void LoadAllLevelPacks()
        {
            for (var i = 1; i <= _countPack; i++)
            {
                LoadPack(i);
            }
        }

        /// <summary>
        /// Only loaded or revalidated packs are saved, so a pack still downloading is not restored
        /// on the next start. The loading-all flag lets Initialize resume a full load.
        /// </summary>
        public void SaveSettings()
        {
            _settings.PackSettings = _levelPacks.Values
                .Where(x => x.IsLoad || x.IsRevalidated)
                .Select(x => x.Setting)
                .ToArray();

            _settings.IsLoadingAllLevelPack = IsLoadingAllLevelPacks();

            _saveManager.GetActiveStorage()?.SetPackCollectorSettings(_settings);
            _saveManager.Save();
        }
    }
}
