/*
 * Downloads per-pack checksum lists from the server in the background and answers whether a
 * LevelPack's version and bundle checksums match them. Initialize starts one coroutine that
 * fetches levelpack1_checksum through levelpack<CountPack>_checksum in order. It waits for network
 * and retries each file until it arrives without error, then parses every entry into one shared
 * name-to-checksum map. Until all files are in, CheckLevelPackChecksum passes every pack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Helpers;
using Game.Managers.AsyncManager;
using Game.Managers.NetworkManager;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace Game.Managers.PackManager
{
    public class LevelPackVerificator : IInitializable
    {
        private string _version;
        private bool _isVerification;
        private int _countPack;
        private readonly Dictionary<string, string> _dictionary = new Dictionary<string, string>();
        private string _url;
        private UnityWebRequest _currentWebRequest;
        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly NetworkManager.NetworkManager _networkManager;
        
        public LevelPackVerificator(AsyncManager.AsyncManager asyncManager, 
            NetworkManager.NetworkManager networkManager,
            [Inject(Id = "CountPack")] int countPack, 
            string url,
            VersionManager.VersionManagerInstaller.GameVersion version)
        {
            _asyncManager = asyncManager;
            _networkManager = networkManager;
            _countPack = countPack;
            _url = url;
            _version = version.Version;
        }
        
        public void Initialize()
        {
            _asyncManager.StartCoroutine(LoadingVerificator());
        }
        
        private IEnumerator LoadingVerificator()
        {
            // Pack numbers run from 1 to CountPack inclusive; with CountPack 0 nothing is fetched
            // and verification is still marked ready.
            for (var i = 1; i <= _countPack; ++i)
            {
                var url = $"{_url}{_version}/{PackManager.Platform()}/levelpack{i}_checksum";
                do
                {
                    yield return new WaitWhile(() => !_networkManager.IsNetworkAviability());
                    
                    _currentWebRequest = UnityWebRequest.Get(url);
                    yield return _currentWebRequest.SendWebRequest();
                } while (!_currentWebRequest.isDone || !_currentWebRequest.downloadHandler.isDone
                         || !string.IsNullOrEmpty(_currentWebRequest.error));
                
                // Entries are separated by semicolons or line breaks and written as name:checksum,
                // e.g. levelpack3:<hash>; an entry without a colon, or a name repeated across
                // files, throws and ends the coroutine.
                _currentWebRequest.downloadHandler.text.Split(new[]{ ";","\r","\n"}, StringSplitOptions.RemoveEmptyEntries)
                    .ForEach(s =>
                    {
                        var line = s.Split(':');
                        _dictionary.Add(line[0], line[1]);
                    });
                yield return null;
            }

            Debug.Log("Loaded verification data");
            _isVerification = true;

            yield return null;
        }

        public bool CheckLevelPackVersion(LevelPack levelPack)
        {
            return _version.Equals(levelPack.Setting.Version);
        }

        /// <summary>
        /// Both the main and settings entries must exist and equal the pack's computed checksums
        /// exactly, so server hashes must use the same uppercase hex form.
        /// </summary>
        public bool CheckLevelPackChecksum(LevelPack levelPack)
        {
            if (_isVerification)
            {
                var number = levelPack.Setting.Number;
                return _dictionary.TryGetValue($"levelpack{number}", out var mainCheckSum)
                       && mainCheckSum.Equals(levelPack.Setting.MainCheckSum)
                       && _dictionary.TryGetValue($"levelpack{number}_settings", out var settingsCheckSum)
                       && settingsCheckSum.Equals(levelPack.Setting.SettingsCheckSum);
            }
            return true;
        }
    }
}
