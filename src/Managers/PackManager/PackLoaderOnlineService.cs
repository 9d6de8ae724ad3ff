/*
 * Downloads level pack bundles from the server to persistent storage and opens them, one pack at a
 * time from a queue handled by Load and Remove. For the head pack, the Loading coroutine fires
 * StartedLoadingLevelPackSignal. It then downloads the main bundle and the _settings bundle in
 * turn, retrying each until it succeeds, opens each file as an asset bundle, and hands it to the
 * pack. Finally it fires LoadedLevelPackSignal. Download errors are reported as space or network
 * signals and roll the pack's state back before the retry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Game.Managers.AsyncManager;
using Game.Managers.FreeSpaceManager;
using Game.Managers.NetworkManager;
using Game.Managers.PackManager.Interfaces;
using Game.Managers.PackManager.Signals;
using Game.Managers.VersionManager;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace Game.Managers.PackManager
{
    public class PackLoaderOnlineService : IDisposable, IPackLoader
    {
        private Queue<LevelPack> _currentLoadingLevelPacks = new Queue<LevelPack>();
        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly NetworkManager.NetworkManager _networkManager;
        private readonly FreeSpaceManager.FreeSpaceManager _freeSpaceManager;
        private readonly SignalBus _signalBus;
        private readonly string _url;
        private readonly VersionManagerInstaller.GameVersion _version;
        private UnityWebRequest _currentWebRequest;
        private Coroutine _loadingCoroutine;
        private bool _isLoading;
        private WebClient _webClient;
        /// <summary>
        /// Percent of the current file reported by WebClient, from 0 to 100, reset to 0 at the
        /// start of each download attempt.
        /// </summary>
        private int _currentProgress;

        public PackLoaderOnlineService(AsyncManager.AsyncManager asyncManager, 
            NetworkManager.NetworkManager networkManager, 
            SignalBus signalBus,
            FreeSpaceManager.FreeSpaceManager freeSpaceManager,
            string url,
            VersionManagerInstaller.GameVersion version)
        {
            _asyncManager = asyncManager;
            _freeSpaceManager = freeSpaceManager;
            _networkManager = networkManager;
            _signalBus = signalBus;
            _url = url;
            _version = version;
        }

        public void Dispose()
        {
            if(_loadingCoroutine != null) 
                _asyncManager.StopCoroutine(_loadingCoroutine);
        }

        /// <summary>
        /// The queue head is only removed when its run ends, so a count of 1 after enqueuing means
        /// no run is active and one must be started.
        /// </summary>
        public void Load(LevelPack levelPack)
        {
            _currentLoadingLevelPacks.Enqueue(levelPack);
            if (_currentLoadingLevelPacks.Count == 1)
            {
                _loadingCoroutine = _asyncManager.StartCoroutine(Loading());
            }
        }

        /// <summary>
        /// Removing the head stops the coroutine and any nested runs, then restarts for the
        /// remaining packs; other entries are filtered out of a rebuilt queue that keeps its order.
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

        public float GetDownloadProgress()
        {
            // Converts percent to a 0–1 fraction, e.g. 45 becomes 0.45; it covers whichever of the
            // two files is downloading.
            return _currentProgress / 100f;
        }

        public bool IsLoading()
        {
            return _isLoading;
        }

        private IEnumerator Loading()
        {
            _isLoading = true;
            
            var loadingLevelPack = _currentLoadingLevelPacks.Peek();
            Debug.Log($"Start load {loadingLevelPack} {loadingLevelPack.Setting.Number}");
            _signalBus.Fire(new StartedLoadingLevelPackSignal { Number = loadingLevelPack.Setting.Number });
            // Server layout is <url><game version>/<platform>/levelpack<N>, with the settings
            // bundle at the same address plus _settings. Files land under
            // persistentDataPath/<platform> with the same names.
            var url = $"{_url}{_version.Version}/{PackManager.Platform()}/levelpack{loadingLevelPack.Setting.Number}";
            string filePath = "";
            switch (PackManager.Platform())
            {
                case PlatformSyffix.IOS:
                case PlatformSyffix.Android:
                    filePath = $"{Application.persistentDataPath}/{PackManager.Platform()}";
                    break;
                case PlatformSyffix.Windows:
                    filePath = $"{Application.persistentDataPath}/{PackManager.Platform()}";
                    break;
                case PlatformSyffix.OSX:
                    filePath = $"{Application.persistentDataPath}/{PackManager.Platform()}";
                    break;
            }

            // WebClient needs the target folder to exist before it writes the file.
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            
            var isCompletedLoadBundle = false;
            do
            {
                // Each attempt first blocks until both the network and free-space managers report
                // availability.
                yield return new WaitWhile(() => 
                    !_networkManager.IsNetworkAviability() || !_freeSpaceManager.IsAviabilityFreeSpace());
                // A fresh client with its own handlers is built for each attempt; the handlers
                // write the completion flag and progress captured from this coroutine.
                _webClient = new WebClient();
                _currentProgress = 0;
                _webClient.DownloadFileCompleted += (x, y) =>
                {
                    var error = y.Error;
                    if (error != null)
                    {
                        error = y.Error.GetBaseException();
                        Debug.Log($"Error type: {error}");
                        Debug.LogError("Error downloading bundle data: " + error.Message);
                        // IOException is reported as a space problem, and socket or web errors as
                        // a network problem; any other error is only logged. In every case the
                        // pack rolls back to Created and the attempt repeats.
                        if (error is IOException)
                            _signalBus.Fire(new SpaceErrorSignal());
                        else if (error is System.Net.Sockets.SocketException || error is WebException)
                            _signalBus.Fire(new NetworkErrorSignal());
                        loadingLevelPack.FailedBundle();
                    }
                    else
                    {
                        isCompletedLoadBundle = true;
                    }
                };
                _webClient.DownloadProgressChanged += (x, y) => _currentProgress = y.ProgressPercentage;
                _webClient.DownloadFileAsync(new Uri($"{url}"), $"{filePath}/levelpack{loadingLevelPack.Setting.Number}");
                // The loop condition is read after the client stops being busy and a further
                // half-second pause, which also spaces out retries.
                yield return new WaitWhile(() => _webClient.IsBusy);
                yield return new WaitForSeconds(0.5f);
            } while (!isCompletedLoadBundle);

            var asyncLoad = AssetBundle.LoadFromFileAsync($"{filePath}/levelpack{loadingLevelPack.Setting.Number}");
            yield return asyncLoad;
            // The downloaded file is opened directly, and a null bundle is passed on as it is.
            loadingLevelPack.LoadedBundle(asyncLoad.assetBundle);
            
            var isCompletedLoadSettings = false;
            do
            {
                yield return new WaitWhile(() =>
                    !_networkManager.IsNetworkAviability() || !_freeSpaceManager.IsAviabilityFreeSpace());
                _webClient = new WebClient();
                _currentProgress = 0;
                _webClient.DownloadFileCompleted += (x, y) =>
                {
                    var error = y.Error;
                    if (error != null)
                    {
                        error = y.Error.GetBaseException();
                        Debug.Log($"Error type: {error}");
                        Debug.LogError("Error downloading settings data: " + error.Message);
                        if (error is IOException)
                            _signalBus.Fire(new SpaceErrorSignal());
                        else if (error is System.Net.Sockets.SocketException || error is WebException)
                            _signalBus.Fire(new NetworkErrorSignal());
                        // A settings failure returns the pack to LoadedBundle, leaving the main
                        // bundle opened above in place while the retry runs.
                        loadingLevelPack.FailedSettings();
                    }
                    else
                    {
                        isCompletedLoadSettings = true;
                    }
                };
                _webClient.DownloadProgressChanged += (x, y) => _currentProgress = y.ProgressPercentage;
                _webClient.DownloadFileAsync(new Uri($"{url}_settings"),
                    $"{filePath}/levelpack{loadingLevelPack.Setting.Number}_settings");
                yield return new WaitWhile(() => _webClient.IsBusy);
                yield return new WaitForSeconds(0.5f);
            } while (!isCompletedLoadSettings);

            asyncLoad = AssetBundle.LoadFromFileAsync($"{filePath}/levelpack{loadingLevelPack.Setting.Number}_settings");
            yield return asyncLoad;
            loadingLevelPack.LoadedSettings(asyncLoad.assetBundle);
            _signalBus.Fire(new LoadedLevelPackSignal {Number = loadingLevelPack.Setting.Number});
            
            // The head leaves the queue only now, and the next pack runs nested in the same
            // coroutine; _isLoading becomes false once the chain unwinds.
            _currentLoadingLevelPacks.Dequeue();
            if (_currentLoadingLevelPacks.Count > 0)
                yield return Loading();
            
            _isLoading = false;
        }
    }
}
