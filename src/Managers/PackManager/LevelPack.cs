/*
 * Tracks one numbered level pack: its main scene bundle, its settings bundle, their MD5 checksums,
 * the scene paths the main bundle holds, and a load state. Loaders call LoadedBundle and then
 * LoadedSettings once both bundles open, or FailedBundle or FailedSettings to roll the state back;
 * Revalidated and Validate set those states directly. Once loaded, ContainsScene gates TryGetLevel
 * and TryGetLevelSettings, which start additive scene loads or settings asset loads. Unload
 * releases both bundles and, for downloaded packs, deletes their files.
 */
using System;
using System.IO;
using Game.Managers.PackManager.Interfaces;
using System.Security.Cryptography;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Game.Managers.PackManager
{
    public class LevelPack
    {
        /// <summary>
        /// Number selects file names such as levelpack3 and levelpack3_settings, Version is
        /// compared with the game version, and the checksums are uppercase hex MD5 strings filled
        /// in as each bundle loads.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public int Number;
            public string Version;
            public string MainCheckSum;
            public string SettingsCheckSum;
            public bool IsStreamingAssets;
        }

        /// <summary>
        /// Zenject factory whose Create(int, string, bool) arguments reach the constructor as pack
        /// number, version and streaming-assets flag.
        /// </summary>
        public class Factory : PlaceholderFactory<int, string, bool, LevelPack>
        {
        }
        
        /// <summary>
        /// Created on construction and after FailedBundle; LoadedBundle after LoadedBundle or
        /// FailedSettings; Loaded after LoadedSettings or Validate; Revalidated after Revalidated;
        /// Unloaded after Unload.
        /// </summary>
        public enum EState
        {
            Created,
            LoadedBundle,
            Loaded,
            Unloaded,
            Revalidated,
            Failed
        }

        public string[] ScenesName;
        public AssetBundle Bundle;
        public AssetBundle BundleSettings;
        public Settings Setting;
        public bool IsLoad
        {
            get { return _state == EState.Loaded; }
        }
        public bool IsRevalidated
        {
            get { return _state == EState.Revalidated; }
        }

        private EState _state;

        public LevelPack(int index, string version, bool isStreamingAssets)
        {
            _state = EState.Created;
            Setting = new Settings
            {
                Version = version,
                Number = index,
                IsStreamingAssets = isStreamingAssets
            };
        }

        public EState GetState()
        {
            return _state;
        }

        /// <summary>
        /// Both bundles are released with Unload(true), which also destroys objects already loaded
        /// from them. Streaming-assets packs stop there, so files shipped with the app remain.
        /// Downloaded packs lose persistentDataPath/&lt;platform&gt;/levelpack&lt;Number&gt;, its
        /// _settings file and their .manifest files. A manifest is only looked for when its bundle
        /// file exists.
        /// </summary>
        public void Unload()
        {
            _state = EState.Unloaded;
            Bundle?.Unload(true);
            BundleSettings?.Unload(true);
            if(Setting.IsStreamingAssets) return;
            var path = "";
            switch (PackManager.Platform())
            {
                case PlatformSyffix.IOS:
                case PlatformSyffix.Android:
                    path =
                        $"{Application.persistentDataPath}/{PackManager.Platform()}/levelpack"
                        + Setting.Number;
                    break;
                case PlatformSyffix.Windows:
                    path =
                        $"{Application.persistentDataPath}/{PackManager.Platform()}/levelpack"
                        + Setting.Number;
                    break;
                case PlatformSyffix.OSX:
                    path =
                        $"{Application.persistentDataPath}/{PackManager.Platform()}/levelpack"
                        + Setting.Number;
                    break;
            }

            if (File.Exists(path))
            {
                File.Delete(path);
                if (File.Exists(path + ".manifest"))
                    File.Delete(path + ".manifest");
            }

            if (!File.Exists(path + "_settings"))
                return;
            File.Delete(path + "_settings");
            if (File.Exists(path + "_settings.manifest"))
                File.Delete(path + "_settings.manifest");
        }

        /// <summary>
        /// Takes the integer after the first underscore, so level_12 checks for
        /// Assets/Levels/12/level_12.unity; a name without an underscore and an integer after it
        /// throws before the null check runs.
        /// </summary>
        public bool ContainsScene(string sceneName)
        {
            var level = Convert.ToInt32(sceneName.Split('_')[1]);
            return ScenesName != null && ScenesName.Contains($"Assets/Levels/{level}/{sceneName}.unity");
        }

        public AsyncOperation TryGetLevel(string sceneName)
        {
            return !ContainsScene(sceneName) ? null : UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }

        /// <summary>
        /// Reuses the scene check as the membership test for a level number, then loads
        /// Level&lt;level&gt;Settings.asset from the settings bundle; null when the level is absent
        /// or no settings bundle is set.
        /// </summary>
        public AsyncOperation TryGetLevelSettings(int level)
        {
            return ContainsScene($"level_{level}")
                ? BundleSettings?.LoadAssetAsync($"Assets/Levels/{level}/Resources/LevelSettings/Level{level}Settings.asset")
                : null;
        }

        /// <summary>
        /// The checksum is computed by rereading the bundle's source file, through
        /// BetterStreamingAssets for streaming-assets packs or from persistentDataPath otherwise,
        /// so that file must exist there; a null bundle leaves ScenesName null.
        /// </summary>
        public void LoadedBundle(AssetBundle assetBundle)
        {
            Bundle = assetBundle;
            Debug.Log($"Loaded bundle for level pack #{Setting.Number}");
            Setting.MainCheckSum = Setting.IsStreamingAssets
                ? ComputeMD5ChecksumBSA($"/{PackManager.Platform()}/levelpack{Setting.Number}") 
                : ComputeMD5ChecksumFile($"{Application.persistentDataPath}/{PackManager.Platform()}/levelpack{Setting.Number}");
            Debug.Log($"Checksum bundle level pack #{Setting.Number}: {Setting.MainCheckSum}");
            ScenesName = Bundle?.GetAllScenePaths();
            _state = EState.LoadedBundle;
        }

        public void LoadedSettings(AssetBundle assetBundleSettings)
        {
            BundleSettings = assetBundleSettings;
            Debug.Log($"Loaded settings for level pack #{Setting.Number}");
            Setting.SettingsCheckSum = Setting.IsStreamingAssets 
                ? ComputeMD5ChecksumBSA($"/{PackManager.Platform()}/levelpack{Setting.Number}_settings")
                : ComputeMD5ChecksumFile($"{Application.persistentDataPath}/{PackManager.Platform()}/levelpack{Setting.Number}_settings");
            Debug.Log($"Checksum settings level pack #{Setting.Number}: {Setting.SettingsCheckSum}");
            ScenesName = Bundle?.GetAllScenePaths();
            _state = EState.Loaded;
        }

        public void FailedBundle()
        {
            Debug.Log($"Failed loading bundle: {this}");
            _state = EState.Created;
        }

        public void FailedSettings()
        {
            Debug.Log($"Failed loading settings: {this}");
            _state = EState.LoadedBundle;
        }

        public void Revalidated()
        {
            Debug.Log($"Need revalidated level pack: {this}");
            _state = EState.Revalidated;
        }

        public void Validate()
        {
            Debug.Log($"Validate level pack: {this}");
            _state = EState.Loaded;
        }

        /// <summary>
        /// Hashes the whole file and renders the 16 MD5 bytes as 32 uppercase hex characters
        /// without dashes; both streams are disposed even if hashing throws.
        /// </summary>
        private static string ComputeMD5ChecksumFile(string path)
        {
            using (var fileStream =  System.IO.File.OpenRead(path))
            {
                using (var md5 = new MD5CryptoServiceProvider())
                {
                    return BitConverter.ToString(md5.ComputeHash(fileStream)).Replace("-", string.Empty);
                }
            }
        }
        
        private static string ComputeMD5ChecksumBSA(string path)
        {
            using (var fileStream =  BetterStreamingAssets.OpenRead(path))
            {
                using (var md5 = new MD5CryptoServiceProvider())
                {
                    return BitConverter.ToString(md5.ComputeHash(fileStream)).Replace("-", string.Empty);
                }
            }
        }
    }
}
