/*
 * Opens level packs from local storage one at a time, working through a queue. Load enqueues a
 * pack and starts the Loading coroutine only when the queue was empty. Loading takes the head and
 * opens its main and settings bundles from streaming assets or persistent data; on success it
 * hands both to the pack and fires LoadedLevelPackSignal. When either bundle fails to open, the
 * pack is rolled back and passed to the online loader for download. The head is dequeued only
 * after its work ends, and the next pack then runs in the same coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Managers.AsyncManager;
using Game.Managers.PackManager.Interfaces;
using Game.Managers.PackManager.Signals;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace Game.Managers.PackManager
{
    public class PackLoaderOfflineService : IDisposable, IPackLoader
    {
        /// <summary>
        /// When set, every pack is read from the app's streaming assets regardless of its own
        /// IsStreamingAssets flag.
        /// </summary>
        private readonly bool _allLevelpack;
        private Queue<LevelPack> _currentLoadingLevelPacks = new Queue<LevelPack>();
        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly PackLoaderOnlineService _loaderOnlineService;
        private readonly LevelPackVerificator _levelPackVerificator;
        private AssetBundleCreateRequest _assetBundleCreateRequest;
        private UnityWebRequest _currentWebRequest;
        private bool _isLoading;
        private Coroutine _loadingCoroutine;
        private SignalBus _signalBus;

        public PackLoaderOfflineService(AsyncManager.AsyncManager asyncManager, 
            PackLoaderOnlineService loaderOnlineService,
            LevelPackVerificator levelPackVerificator,
            SignalBus signalBus,
            bool allLevelpack)
        {
            _asyncManager = asyncManager;
            _allLevelpack = allLevelpack;
            _levelPackVerificator = levelPackVerificator;
            _loaderOnlineService = loaderOnlineService;
            _signalBus = signalBus;
            // BetterStreamingAssets must be initialized before Loading or LevelPack's checksum
            // code reads through it.
            BetterStreamingAssets.Initialize();
        }
        
        /// <summary>
        /// Stops the loading chain if one was ever started; bundles already opened are not released
        /// here.
        /// </summary>
        public void Dispose()
        {
            if(_loadingCoroutine != null)
                _asyncManager.StopCoroutine(_loadingCoroutine);
        }
        
        /// <summary>
        /// The pack stays at the queue head for the whole run, which is what lets Load's Count == 1
        /// test mean that no run is active.
        /// </summary>
        private IEnumerator Loading()
        {
            _isLoading = true;
            
            var loadingLevelPack = _currentLoadingLevelPacks.Peek();
            Debug.Log($"Start load {loadingLevelPack} {loadingLevelPack.Setting.Number}");
            string path = null;
            string settingsPath = null;
            // On mobile, streaming-assets packs are read through BetterStreamingAssets using paths
            // relative to the streaming assets root. Desktop streaming assets and all downloaded
            // packs are plain files opened by full path. For example, pack 4 on Windows from
            // streaming assets opens <streamingAssetsPath>/<platform>/levelpack4 and
            // levelpack4_settings.
            var loadMethod = LoadMethod.File;
            switch (PackManager.Platform())
            {
                case PlatformSyffix.IOS:
                case PlatformSyffix.Android:
                    if (loadingLevelPack.Setting.IsStreamingAssets || _allLevelpack)
                    {
                        path = $"/{PackManager.Platform()}/levelpack{loadingLevelPack.Setting.Number}";
                        settingsPath = $"/{PackManager.Platform()}/levelpack{loadingLevelPack.Setting.Number}_settings";
                        loadMethod = LoadMethod.BetterStreamingAssets;
                    }
                    else
                    {
                        path = $"{Application.persistentDataPath}/{PackManager.Platform()}/levelpack{loadingLevelPack.Setting.Number}";
                        settingsPath = $"{Application.persistentDataPath}/{PackManager.Platform()}/levelpack{loadingLevelPack.Setting.Number}_settings";
                        loadMethod = LoadMethod.File;
                    }
                    break;
                case PlatformSyffix.Windows:
                    if (loadingLevelPack.Setting.IsStreamingAssets || _allLevelpack)
                    {
                        path = $"{Application.streamingAssetsPath}/{PackManager.Platform()}/levelpack{loadingLevelPack.Setting.Number}";
                        settingsPath = $"{Application.streamingAssetsPath}/{PackManager.Platform()}/levelpack{loadingLevelPack.Setting.Number}_settings";
                        loadMethod = LoadMethod.File;
                    }
                    else
                    {
                        path = $"{Application.persistentDataPath}/{PackManager.Platform()}/levelpack{ loadingLevelPack.Setting.Number}";
                        settingsPath = $"{Application.persistentDataPath}/{PackManager.Platform()}/levelpack{loadingLevelPack.Setting.Number}_settings";
                        loadMethod = LoadMethod.File;
                    }         
                    break;
                case PlatformSyffix.OSX:
                    if (loadingLevelPack.Setting.IsStreamingAssets || _allLevelpack)
                    {
                        path =
                            $"{Application.streamingAssetsPath}/{PackManager.Platform()}/levelpack{loadingLevelPack.Setting.Number}";
                        settingsPath =
                            $"{Application.streamingAssetsPath}/{PackManager.Platform()}/levelpack{loadingLevelPack.Setting.Number}_settings";
                        loadMethod = LoadMethod.File;
                    }
                    else
                    {
                        path =
                            $"{Application.persistentDataPath}/{PackManager.Platform()}/levelpack{loadingLevelPack.Setting.Number}";
                        settingsPath =
                            $"{Application.persistentDataPath}/{PackManager.Platform()}/levelpack{loadingLevelPack.Setting.Number}_settings";
                        loadMethod = LoadMethod.File;
                    }

                    break;
            }

            // A mobile streaming-assets pack missing either file is marked not loaded and skipped,
            // with no online fallback.
            if (loadMethod == LoadMethod.BetterStreamingAssets && (!BetterStreamingAssets.FileExists(path) || (!BetterStreamingAssets.FileExists(settingsPath))))
            {
                Debug.Log($"Skip loading pack: {loadingLevelPack.Setting.Number}");
                loadingLevelPack.FailedBundle();
                
            }
            else
            {
                _assetBundleCreateRequest = loadMethod == LoadMethod.File 
                    ? AssetBundle.LoadFromFileAsync(path) 
                    : BetterStreamingAssets.LoadAssetBundleAsync(path);
                yield return _assetBundleCreateRequest;

                if (_assetBundleCreateRequest.isDone && _assetBundleCreateRequest.assetBundle != null)
                {
                    var tempRequest = loadMethod == LoadMethod.File
                        ? AssetBundle.LoadFromFileAsync(settingsPath)
                        : BetterStreamingAssets.LoadAssetBundleAsync(settingsPath);

                    yield return tempRequest;
                    // Both bundles are handed over only after both opened, main bundle first.
                    if (tempRequest.isDone && tempRequest.assetBundle != null)
                    {
                        loadingLevelPack.LoadedBundle(_assetBundleCreateRequest.assetBundle);
                        loadingLevelPack.LoadedSettings(tempRequest.assetBundle);
                        // Every pack except number 1 whose recorded version differs from the game
                        // version is marked Revalidated; the loaded signal fires either way.
                        if (loadingLevelPack.Setting.Number != 1 &&
                            !_levelPackVerificator.CheckLevelPackVersion(loadingLevelPack))
                            loadingLevelPack.Revalidated();
                        _signalBus.Fire(new LoadedLevelPackSignal {Number = loadingLevelPack.Setting.Number});
                    }
                    else
                    {
                        // The main bundle that did open is released before the redirect, so
                        // neither bundle of this pack stays loaded by this service.
                        _assetBundleCreateRequest.assetBundle.Unload(true);
                        loadingLevelPack.FailedSettings();
                        Debug.Log($"Redirect load pack # {loadingLevelPack.Setting.Number} to online");
                        _loaderOnlineService.Load(loadingLevelPack);
                    }
                }
                else
                {
                    loadingLevelPack.FailedBundle();
                    Debug.Log($"Redirect load pack # {loadingLevelPack.Setting.Number} to online");
                    _loaderOnlineService.Load(loadingLevelPack);
                }
            }

            // Dequeue happens after all yields. The next pack runs as a nested enumerator inside
            // the same Unity coroutine, so stopping _loadingCoroutine stops the whole chain.
            _currentLoadingLevelPacks.Dequeue();
            if (_currentLoadingLevelPacks.Count > 0)
                yield return Loading();

            _isLoading = false;
        }

        public void Load(LevelPack levelPack)
        {
            _currentLoadingLevelPacks.Enqueue(levelPack);
            if (_currentLoadingLevelPacks.Count == 1)
            {
                _loadingCoroutine = _asyncManager.StartCoroutine(Loading());
            }
        }

        /// <summary>
        /// Removing the head stops the running coroutine and any nested runs, then restarts Loading
        /// for whatever remains. Removing a later entry rebuilds the queue without it and keeps the
        /// order of the rest; a pack that is not queued is ignored.
        /// </summary>
        public void Remove(LevelPack levelPack)
        {
            if (!_currentLoadingLevelPacks.Contains(levelPack)) return;
            if (_currentLoadingLevelPacks.Peek() == levelPack)
            {
                _asyncManager.StopCoroutine(_loadingCoroutine);
                _isLoading = false;
                _currentLoadingLevelPacks.Dequeue();
                if (_currentLoadingLevelPacks.Count > 0)
                {
                    _loadingCoroutine = _asyncManager.StartCoroutine(Loading());
                }
            }
            else
            {
                var newQueue = new Queue<LevelPack>();
                while (_currentLoadingLevelPacks.Count > 0)
                {
                    var curLevelpack = _currentLoadingLevelPacks.Dequeue();
                    if(curLevelpack != levelPack)
                        newQueue.Enqueue(curLevelpack);
                }

                _currentLoadingLevelPacks = newQueue;
            }
        }

        /// <summary>
        /// Reports progress from 0 to 1 for the latest main-bundle request only; the settings
        /// request is not tracked.
        /// </summary>
        public float GetDownloadProgress()
        {
            return _assetBundleCreateRequest.progress;
        }

        /// <summary>
        /// True from the start of a run until the queue empties or the head is removed.
        /// </summary>
        public bool IsLoading()
        {
            return _isLoading;
        }

        private enum LoadMethod
        {
            File,
            BetterStreamingAssets
        }
    }
}
