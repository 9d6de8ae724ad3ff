/*
 * Runs the multi-storage save scheme on Unity PlayerPrefs. Each storage is
 * BinaryFormatter-serialized, Base64-encoded through Base64Helper and kept as a string. The common
 * entry, under Settings.PreferenceName, holds the reference list and the active storage's
 * FileName, and each storage lives under its DisplayName. The constructor loads everything and
 * creates a default Player storage on first run. Save fires the SaveSignal, writes every entry,
 * then calls PlayerPrefs.Save to flush them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Game.Helpers;
using Game.Managers.SaveManager.FileManager;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Managers.SaveManager.PlayerPrefsManager
{
    public class PlayerPrefsSaveManager : ISaveManager, IInitializable, IDisposable
    {
        [Serializable]
        public class Settings
        {
            /// <summary>
            /// PlayerPrefs key of the common entry; it must not equal any storage's DisplayName,
            /// because the common entry is written last under the same key space.
            /// </summary>
            public string PreferenceName = "data";
        }

        private readonly SignalBus _signalBus;
        private readonly Settings _settings;

        /// <summary>
        /// The active storage and its reference are assigned and cleared as a pair, so they are
        /// both null or both one entry of _storages.
        /// </summary>
        private PlayerPrefsSaveStorage _activeStorage;
        private SaveStorageReference _activeStorageReference;
        private PlayerPrefsSaveStorage _commonStorage;
        private ISaveManager _saveManagerImplementation;
        private readonly Dictionary<SaveStorageReference, PlayerPrefsSaveStorage> _storages = new Dictionary<SaveStorageReference, PlayerPrefsSaveStorage>();

        public PlayerPrefsSaveManager(Settings settings, SignalBus signalBus)
        {
            _settings = settings;
            _signalBus = signalBus;
            // Loading happens at construction, since Initialize does nothing.
            LoadContainers();
        }

        public void Dispose()
        {
            // Saving on dispose also flushes PlayerPrefs, so changes persist without an explicit
            // Save call.
            Save();
        }

        public void Initialize()
        {
        }

        private void LoadContainers()
        {
            string preferenceName = _settings.PreferenceName;
            Debug.Log("Storage: " + preferenceName);

            // A missing key starts from an empty storage, and unreadable data does too, because
            // LoadContainerFromPrefs falls back to a new storage.
            _commonStorage = PlayerPrefs.HasKey(preferenceName) ? LoadContainerFromPrefs(preferenceName) : new PlayerPrefsSaveStorage();

            SaveStorageReference[] availableStorageReferences = _commonStorage.Get<SaveStorageReference[]>("reference_list", null);
            if (availableStorageReferences != null)
            {
                foreach (SaveStorageReference saveStorageReference in availableStorageReferences)
                {
                    // Entries are looked up by DisplayName; references without a stored string are
                    // skipped and drop out of the list on the next save.
                    if (PlayerPrefs.HasKey(saveStorageReference.DisplayName))
                    {
                        PlayerPrefsSaveStorage loadedContainer = LoadContainerFromPrefs(saveStorageReference.DisplayName);
                        _storages.Add(saveStorageReference, loadedContainer);
                    }
                }
            }
            else
            {
                // First run only; an empty saved array is not null. The default storage is named
                // Player, so its prefs key is "Player" while Player.dat serves only as its
                // FileName. The first launch time is recorded in the common storage.
                CreateStorage("Player", "Player.dat");
                _commonStorage.SetFirstGameLaunchTime(DateTime.Now);
            }

            if (_storages.Count > 0)
            {
                // Restores the active storage by matching FileName against the saved id; when
                // nothing matches, the first storage is used.
                string currentEquippedStorageId = _commonStorage.Get<string>("active_storage_id", null);
                foreach (KeyValuePair<SaveStorageReference, PlayerPrefsSaveStorage> storageContainer in _storages)
                {
                    if (storageContainer.Key.FileName == currentEquippedStorageId)
                    {
                        _activeStorage = storageContainer.Value;
                        _activeStorageReference = storageContainer.Key;
                        break;
                    }
                }

                if (_activeStorage == null)
                {
                    SetFirstPossibleActiveStorage();
                }
            }
        }

        private void SaveContainers()
        {
            // The key snapshot is stored as reference_list and also drives the writes below.
            var tempKeys = new SaveStorageReference[_storages.Count];
            var i = 0;
            foreach (KeyValuePair<SaveStorageReference, PlayerPrefsSaveStorage> kv in _storages)
            {
                tempKeys[i] = kv.Key;
                i++;
            }

            _commonStorage.Set("reference_list", tempKeys);
            // An empty string is stored when no storage is active, which leads to the
            // first-storage fallback on load.
            _commonStorage.Set("active_storage_id", _activeStorageReference != null ? _activeStorageReference.FileName : "");

            foreach (SaveStorageReference saveStorageReference in tempKeys)
            {
                // Writing under DisplayName means each storage needs a unique display name to keep
                // its own entry.
                SaveContainerToPrefs(_storages[saveStorageReference], saveStorageReference.DisplayName);
            }

            // The common entry is written last, carrying the list and id set just above.
            SaveContainerToPrefs(_commonStorage, _settings.PreferenceName);
        }

        private void SetFirstPossibleActiveStorage()
        {
            if (_storages.Count > 0)
            {
                // First in dictionary enumeration order; with no storages the active fields keep
                // their values, null after a removal.
                KeyValuePair<SaveStorageReference, PlayerPrefsSaveStorage> firstStorage = _storages.First();
                _activeStorageReference = firstStorage.Key;
                _activeStorage = firstStorage.Value;
            }
        }

        /// <summary>
        /// The GUID file name is only the identity used for active_storage_id; the prefs entry is
        /// keyed by display name.
        /// </summary>
        public SaveStorageReference CreateStorage(string displayName) { return CreateStorage(displayName, Guid.NewGuid().ToString()); }


        /// <summary>
        /// Adds an empty storage in memory without making it active; Dictionary.Add throws if an
        /// equal reference is already a key.
        /// </summary>
        public SaveStorageReference CreateStorage(string displayName, string fileName)
        {
            var saveStorageReference = new SaveStorageReference
            {
                DisplayName = displayName,
                FileName = fileName
            };
            var newStorage = new PlayerPrefsSaveStorage();
            _storages.Add(saveStorageReference, newStorage);
            return saveStorageReference;
        }

        /// <summary>
        /// Removes from memory only; the prefs string remains but is no longer listed. The loop
        /// exits right after Remove because the Dictionary enumerator cannot continue after a
        /// change. Removing the active storage selects the first remaining one.
        /// </summary>
        public void RemoveStorage(string fileName)
        {
            foreach (KeyValuePair<SaveStorageReference, PlayerPrefsSaveStorage> kv in _storages)
            {
                if (kv.Key.FileName == fileName)
                {
                    _storages.Remove(kv.Key);

                    if (_activeStorageReference == null || _activeStorageReference.FileName != kv.Key.FileName)
                    {
                        break;
                    }

                    _activeStorageReference = null;
                    _activeStorage = null;
                    SetFirstPossibleActiveStorage();
                    return;
                }
            }
        }

        /// <summary>
        /// DisplayName is used for both the match and the active check, so a duplicate name can
        /// reset the active storage.
        /// </summary>
        public void RemoveStorageToDisplayName(string displayName)
        {
            foreach (KeyValuePair<SaveStorageReference, PlayerPrefsSaveStorage> kv in _storages)
            {
                if (kv.Key.DisplayName == displayName)
                {
                    _storages.Remove(kv.Key);
                    if (_activeStorageReference == null || _activeStorageReference.DisplayName != kv.Key.DisplayName)
                    {
                        break;
                    }

                    _activeStorageReference = null;
                    _activeStorage = null;
                    SetFirstPossibleActiveStorage();
                    return;
                }
            }
        }

        /// <summary>
        /// An unknown FileName leaves the active storage unchanged.
        /// </summary>
        public void SetActiveStorage(string fileName)
        {
            foreach (KeyValuePair<SaveStorageReference, PlayerPrefsSaveStorage> kv in _storages)
            {
                if (kv.Key.FileName == fileName)
                {
                    _activeStorageReference = kv.Key;
                    _activeStorage = kv.Value;
                    return;
                }
            }
        }

        public void SetActiveStorageToName(string displayName)
        {
            foreach (KeyValuePair<SaveStorageReference, PlayerPrefsSaveStorage> kv in _storages)
            {
                if (kv.Key.DisplayName == displayName)
                {
                    _activeStorageReference = kv.Key;
                    _activeStorage = kv.Value;
                    return;
                }
            }
        }

        public SaveStorageReference[] GetAvailableStorageReferences() { return _storages.Keys.ToArray(); }


        /// <summary>
        /// The last storage with this display name is returned, or null if there is none.
        /// </summary>
        public ISaveStorage GetByNameStorageReferences(string displayName)
        {
            ISaveStorage storageContainer = null;
            foreach (KeyValuePair<SaveStorageReference, PlayerPrefsSaveStorage> kv in _storages)
            {
                if (kv.Key.DisplayName == displayName)
                {
                    storageContainer = kv.Value;
                }
            }

            return storageContainer;
        }

        public ISaveStorage GetActiveStorage() { return _activeStorage; }

        public SaveStorageReference GetActiveStorageReference() { return _activeStorageReference; }

        public ISaveStorage GetCommonStorage() { return _commonStorage; }

        /// <summary>
        /// GetString returns an empty string for a missing key. Missing or empty data, bad Base64
        /// and failed deserialization all end in a new empty storage, because the catch swallows
        /// every exception. A payload of another type yields null through as.
        /// </summary>
        private static PlayerPrefsSaveStorage LoadContainerFromPrefs(string pref)
        {
            var binaryFormatter = new BinaryFormatter();

            string prefsData = PlayerPrefs.GetString(pref);
            if (!string.IsNullOrEmpty(prefsData))
            {
                try
                {
                    var dataStream = new MemoryStream(Base64Helper.Base64Decode(prefsData));
                    var loadedData = binaryFormatter.Deserialize(dataStream) as PlayerPrefsSaveStorage;
                    dataStream.Close();
                    return loadedData;
                }
                catch
                {
                    // ignored
                }
            }


            return new PlayerPrefsSaveStorage();
        }

        /// <summary>
        /// PlayerPrefs stores strings, so the stream's underlying buffer is Base64-encoded before
        /// SetString.
        /// </summary>
        private static void SaveContainerToPrefs(PlayerPrefsSaveStorage container, string pref)
        {
            var binaryFormatter = new BinaryFormatter();
            var dataStream = new MemoryStream();
            binaryFormatter.Serialize(dataStream, container);
            PlayerPrefs.SetString(pref, Base64Helper.Base64Encode(dataStream.GetBuffer()));
            dataStream.Close();
        }


        public void Save()
        {
            _signalBus.Fire<SaveSignal>(new SaveSignal
            {
                ActiveSaveStorage = GetActiveStorage(),
                CommonSaveStorage = GetCommonStorage()
            });
            SaveContainers();
            // Flushes the strings set by SaveContainers to persistent storage now, rather than
            // waiting for Unity to write them at quit.
            PlayerPrefs.Save();
        }
    }
}
