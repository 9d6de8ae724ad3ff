/*
 * Checks at startup whether the running build is older than a minimum version text published on a
 * server. Initialize starts a coroutine that waits for the network, downloads
 * global/min_version.txt under the injected base URL and compares it with the build's version
 * string. If the build is lower, IsNeedToUpdate returns true from then on; before the coroutine
 * finishes, or after an HTTP error, it stays false.
 */
using System.Collections;
using Game.Managers.AsyncManager;
using Game.Managers.NetworkManager;
using Game.Managers.VersionManager;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace Game.Managers.UpdateManager
{
    public class UpdateManager : IInitializable
    {
        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly NetworkManager.NetworkManager _networkManager;

        private readonly string _url;
        private readonly string _version;

        /// <summary>
        /// Set only by the Loading coroutine, so callers polling IsNeedToUpdate early get false.
        /// </summary>
        private bool _needUpdate;

        public UpdateManager(string url, NetworkManager.NetworkManager networkManager, AsyncManager.AsyncManager asyncManager, VersionManagerInstaller.GameVersion version)
        {
            _asyncManager = asyncManager;
            _networkManager = networkManager;
            _url = url;
            _version = version.Version;
        }

        public void Initialize()
        {
            _asyncManager.StartCoroutine(Loading());
        }

        private IEnumerator Loading()
        {
            var path = _url + "global/min_version.txt";
            UnityWebRequest currentWebRequest;
            do
            {
                // Each attempt first blocks until the network manager reports connectivity.
                yield return new WaitWhile(() => !_networkManager.IsNetworkAviability());
                currentWebRequest = UnityWebRequest.Get(path);
                yield return currentWebRequest.SendWebRequest();

                // An HTTP error ends the retry loop; otherwise the loop repeats until both the
                // request and its download handler report done.
                if (currentWebRequest.isHttpError)
                {
                    Debug.LogError("Minimum version info not found on server.");
                    break;
                }
            } while (!currentWebRequest.isDone || !currentWebRequest.downloadHandler.isDone);

            if (currentWebRequest.isDone && currentWebRequest.downloadHandler.isDone)
            {
                var currentVersion = currentWebRequest.downloadHandler.text;
                // A negative comparison means the build version is lower than the server's
                // minimum.
                if (CompareVersion(_version, currentVersion) < 0)
                    _needUpdate = true;
            }

            yield return null;
        }

        /// <summary>
        /// Compares dot-separated numeric segments left to right and returns at the first differing
        /// pair. Equal strings, null or empty input, differing segment counts or unparsable
        /// segments all give 0. Example: "1.2.10" against "1.3.0" returns -1 at the second segment;
        /// "1.2" against "1.2.1" returns 0 because the counts differ.
        /// </summary>
        private int CompareVersion(string first, string second)
        {
            if (string.Equals(first, second))
                return 0;
            if (!string.IsNullOrEmpty(first) && !string.IsNullOrEmpty(second))
            {
                var firstArr = first.Split('.');
                var secondArr = second.Split('.');
                if (firstArr.Length == secondArr.Length && firstArr.Length > 0)
                    for (var i = 0; i < firstArr.Length; i++)
                        if (int.TryParse(firstArr[i], out var firstValue))
                        {
                            if (int.TryParse(secondArr[i], out var secondValue))
                            {
                                if (firstValue > secondValue)
                                    return 1;
                                if (firstValue < secondValue)
                                    return -1;
                            }
                        }
            }

            return 0;
        }

        public bool IsNeedToUpdate() => _needUpdate;
    }
}
