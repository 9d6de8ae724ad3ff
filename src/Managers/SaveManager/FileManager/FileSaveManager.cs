/*
 * Keeps a set of named save storages plus one shared common storage, each persisted as a
 * BinaryFormatter file in a folder under Unity's persistent data path. The constructor loads
 * everything at once. The common file holds the list of storage references and the FileName of the
 * active one, and each listed reference whose file exists is read and registered. Callers then
 * create, remove or switch storages and read or write through the returned ISaveStorage objects,
 * all in memory. Save, which also runs on Dispose, fires a SaveSignal carrying the active and
 * common storages, then writes the reference list, every storage and finally the common file back
 * to disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Managers.SaveManager.FileManager
{
    public class FileSaveManager : ISaveManager, IInitializable, IDisposable
    {
        [Serializable]
        public class Settings
        {
            /// <summary>
            /// Subfolder of the persistent data path that holds every storage file and the common
            /// file; both load and save create it if it is missing.
            /// </summary>
            public string FolderName;
            /// <summary>
            /// File name of the common storage in that folder. It must differ from every storage's
            /// FileName, because all of them are written into the same folder and the common file
            /// is written last.
            /// </summary>
            public string CommonStorageName = "data.dat";
        }

        private readonly Settings _settings;
        private readonly SignalBus _signalBus;

        /// <summary>
        /// The active storage and its reference are always assigned and cleared together, so either
        /// both are null or both point at one entry of _storages.
        /// </summary>
        private FileSaveStorage _activeStorage;
        private SaveStorageReference _activeStorageReference;
        private FileSaveStorage _commonStorage;
        /// <summary>
        /// The enumeration order of this dictionary decides which storage becomes the fallback
        /// active one and the order of the saved reference list.
        /// </summary>
        private readonly Dictionary<SaveStorageReference, FileSaveStorage> _storages = new Dictionary<SaveStorageReference, FileSaveStorage>();

        public FileSaveManager(Settings settings, SignalBus signalBus)
        {
            _settings = settings;
            _signalBus = signalBus;
            // Initialize is empty, so all loading happens here and the storages are filled as soon
            // as the container builds this object.
            LoadContainers();
        }

        public void Dispose()
        {
            // Saving on dispose writes in-memory changes to disk without an explicit Save call.
            Save();
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// A new GUID string is used as the file name, so each call gets its own file in the saves
        /// folder.
        /// </summary>
        public SaveStorageReference CreateStorage(string displayName) { return CreateStorage(displayName, Guid.NewGuid().ToString()); }

        /// <summary>
        /// Registers an empty storage in memory only; nothing is written until Save. Dictionary.Add
        /// throws if an equal reference is already a key, and the new storage does not become
        /// active.
        /// </summary>
        public SaveStorageReference CreateStorage(string displayName, string fileName)
        {
            var saveStorageReference = new SaveStorageReference
            {
                DisplayName = displayName,
                FileName = fileName
            };
            var newStorage = new FileSaveStorage();
            _storages.Add(saveStorageReference, newStorage);
            return saveStorageReference;
        }

        /// <summary>
        /// Removes the first storage whose FileName matches and does nothing if none does. The loop
        /// must stop right after Remove, because changing a Dictionary invalidates its enumerator,
        /// and both exits do that. If the removed storage was active, the first remaining one
        /// becomes active, or none if the dictionary is now empty. The file stays on disk, but it
        /// is no longer in the saved list, so it is not loaded again.
        /// </summary>
        public void RemoveStorage(string fileName)
        {
            foreach (KeyValuePair<SaveStorageReference, FileSaveStorage> kv in _storages)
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
        /// Matches on DisplayName, and the active check also compares display names. If two
        /// storages share a name, removing one clears and reselects the active storage even when
        /// the other one was active.
        /// </summary>
        public void RemoveStorageToDisplayName(string displayName)
        {
            foreach (KeyValuePair<SaveStorageReference, FileSaveStorage> kv in _storages)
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
        /// Activates the first storage with this FileName; an unknown name leaves the current
        /// active storage unchanged rather than clearing it.
        /// </summary>
        public void SetActiveStorage(string fileName)
        {
            foreach (KeyValuePair<SaveStorageReference, FileSaveStorage> kv in _storages)
            {
                if (kv.Key.FileName == fileName)
                {
                    _activeStorageReference = kv.Key;
                    _activeStorage = kv.Value;
                    return;
                }
            }
        }

        /// <summary>
        /// Display-name counterpart of SetActiveStorage, with the same first-match and no-match
        /// behaviour.
        /// </summary>
        public void SetActiveStorageToName(string displayName)
        {
            foreach (KeyValuePair<SaveStorageReference, FileSaveStorage> kv in _storages)
            {
                if (kv.Key.DisplayName == displayName)
                {
                    _activeStorageReference = kv.Key;
                    _activeStorage = kv.Value;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns a new array, so callers can change it without affecting the dictionary's keys.
        /// </summary>
        public SaveStorageReference[] GetAvailableStorageReferences() { return _storages.Keys.ToArray(); }

        /// <summary>
        /// The loop does not stop at a match, so with duplicate display names the last one
        /// enumerated wins. Returns null when nothing matches.
        /// </summary>
        public ISaveStorage GetByNameStorageReferences(string displayName)
        {
            ISaveStorage storageContainer = null;
            foreach (KeyValuePair<SaveStorageReference, FileSaveStorage> kv in _storages)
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
        /// The signal fires before serialization, so handlers run by Fire can put their data into
        /// the passed storages and have it written in the same call. The active storage in the
        /// signal is null when no storage exists.
        /// </summary>
        public void Save()
        {
            _signalBus.Fire<SaveSignal>(new SaveSignal
            {
                ActiveSaveStorage = GetActiveStorage(),
                CommonSaveStorage = GetCommonStorage()
            });
            SaveContainers();
        }

        /// <summary>
        /// Unity's writable per-application directory; load and save both build the same folder
        /// path from it.
        /// </summary>
        private string GetContainersStorePath() { return Application.persistentDataPath; }

        private void LoadContainers()
        {
            string savesDirectory = Path.Combine(GetContainersStorePath(), _settings.FolderName);
            Debug.Log("Storage: " + savesDirectory);

            if (!Directory.Exists(savesDirectory))
            {
                Directory.CreateDirectory(savesDirectory);
            }

            string commonStoragePath = Path.Combine(savesDirectory, _settings.CommonStorageName);

            // When the file is missing, a fresh common storage is used and the rest of loading
            // starts from it.
            _commonStorage = File.Exists(commonStoragePath) ? LoadContainerFromFile(commonStoragePath) : new FileSaveStorage();

            SaveStorageReference[] availableStorageReferences = _commonStorage.Get<SaveStorageReference[]>("reference_list", null);
            if (availableStorageReferences != null)
            {
                foreach (SaveStorageReference saveStorageReference in availableStorageReferences)
                {
                    string storagePath = Path.Combine(savesDirectory, saveStorageReference.FileName);
                    // References whose file has gone missing are skipped, and so they drop out of
                    // the list at the next save.
                    if (File.Exists(storagePath))
                    {
                        FileSaveStorage loadedContainer = LoadContainerFromFile(storagePath);
                        _storages.Add(saveStorageReference, loadedContainer);
                    }
                }
            }
            else
            {
                // First run only, since an empty saved array is not null. A default storage named
                // Player with file Player.dat is created and the first launch time is recorded in
                // the common storage; both are written at the next Save.
                CreateStorage("Player", "Player.dat");
                _commonStorage.SetFirstGameLaunchTime(DateTime.Now);
            }

            if (_storages.Count > 0)
            {
                // Restores the active storage by matching the saved id against FileName; if the id
                // is missing or matches nothing, the first storage is used.
                string currentEquippedStorageId = _commonStorage.Get<string>("active_storage_id", null);
                foreach (KeyValuePair<SaveStorageReference, FileSaveStorage> storageContainer in _storages)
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
            string savesDirectory = Path.Combine(GetContainersStorePath(), _settings.FolderName);
            if (!Directory.Exists(savesDirectory))
            {
                Directory.CreateDirectory(savesDirectory);
            }


            // The keys are copied once, so the same snapshot is both stored as reference_list and
            // used to write each storage file.
            var tempKeys = new SaveStorageReference[_storages.Count];
            var i = 0;
            foreach (KeyValuePair<SaveStorageReference, FileSaveStorage> kv in _storages)
            {
                tempKeys[i] = kv.Key;
                i++;
            }

            _commonStorage.Set("reference_list", tempKeys);
            // An empty string means no storage was active; on the next load it matches no ordinary
            // FileName, so the first storage is chosen.
            _commonStorage.Set("active_storage_id", _activeStorageReference != null ? _activeStorageReference.FileName : "");

            foreach (SaveStorageReference saveStorageReference in tempKeys)
            {
                SaveContainerToFile(_storages[saveStorageReference], Path.Combine(savesDirectory, saveStorageReference.FileName));
            }

            string commonStoragePath = Path.Combine(savesDirectory, _settings.CommonStorageName);
            // The common file carries the list and active id set above.
            SaveContainerToFile(_commonStorage, commonStoragePath);
        }

        private void SetFirstPossibleActiveStorage()
        {
            if (_storages.Count > 0)
            {
                // With an empty dictionary the active fields are left as they are, which after a
                // removal means null.
                KeyValuePair<SaveStorageReference, FileSaveStorage> firstStorage = _storages.First();
                _activeStorageReference = firstStorage.Key;
                _activeStorage = firstStorage.Value;
            }
        }

        /// <summary>
        /// FileMode.Open throws for a missing file, and callers check File.Exists first. A stream
        /// whose object is not a FileSaveStorage yields null through as.
        /// </summary>
        private static FileSaveStorage LoadContainerFromFile(string path)
        {
            var binaryFormatter = new BinaryFormatter();

            FileStream dataStream = File.Open(path, FileMode.Open);
            var loadedData = binaryFormatter.Deserialize(dataStream) as FileSaveStorage;
            dataStream.Close();
            return loadedData;
        }

        private static void SaveContainerToFile(FileSaveStorage container, string path)
        {
            var binaryFormatter = new BinaryFormatter();
            // FileMode.Create replaces any existing file, so each save rewrites the whole storage.
            FileStream dataStream = File.Open(path, FileMode.Create);
            binaryFormatter.Serialize(dataStream, container);
            dataStream.Close();
        }
    }
}
