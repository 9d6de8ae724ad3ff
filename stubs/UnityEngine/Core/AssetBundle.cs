// Stand-in for UnityEngine.AssetBundle (Unity engine): a bundle file is JSON {"assets": {"<path>": <asset json>, ...}, "scenes": ["Assets/.../x.unity", ...]}.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Bundle file format: {"assets": {"<asset path>": <asset json in the AssetStore format>, ...},
    /// "scenes": ["Assets/.../level_1.unity", ...]}. Assets are found by full path or by file name (case
    /// ignored); "$asset" references inside look in the same bundle first, then under Assets/. Scenes listed
    /// by a loaded bundle can be loaded by name through SceneManager (contents from SceneManager.Populate).
    /// </summary>
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

        private string m_FilePath;
        private Dictionary<string, JToken> m_Assets;
        private string[] m_Scenes;
        private readonly Dictionary<string, Object> m_LoadedAssets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        private AssetBundle()
        {
        }

        public static AssetBundle LoadFromFile(string path)
        {
            return Open(path);
        }

        // Read now; `assetBundle` is set when the request finishes at the start of the next frame.
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest(Open(path));
            request.Schedule();
            return request;
        }

        private static AssetBundle Open(string path)
        {
            string full = Path.GetFullPath(path);
            foreach (AssetBundle loaded in s_Loaded)
            {
                if (loaded.m_FilePath == full)
                {
                    Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
            }
            if (!File.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            JObject json;
            try
            {
                json = JObject.Parse(File.ReadAllText(full));
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + path + "': " + e.Message);
                return null;
            }
            var bundle = new AssetBundle();
            bundle.m_FilePath = full;
            bundle.m_Name = Path.GetFileName(full);
            bundle.m_Assets = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
            JObject assets = json["assets"] as JObject;
            if (assets != null)
            {
                foreach (KeyValuePair<string, JToken> pair in assets) bundle.m_Assets[pair.Key] = pair.Value;
            }
            var scenes = new List<string>();
            JArray sceneArray = json["scenes"] as JArray;
            if (sceneArray != null)
            {
                foreach (JToken s in sceneArray) scenes.Add((string)s);
            }
            bundle.m_Scenes = scenes.ToArray();
            s_Loaded.Add(bundle);
            return bundle;
        }

        // Full key of an asset by path or by file name (with or without extension), case ignored.
        private string FindKey(string name)
        {
            if (name == null) return null;
            if (m_Assets.ContainsKey(name)) return name;
            string bare = name.Replace('\\', '/');
            foreach (string key in m_Assets.Keys)
            {
                string file = key.Substring(key.LastIndexOf('/') + 1);
                string stem = Path.GetFileNameWithoutExtension(file);
                if (string.Equals(file, bare, StringComparison.OrdinalIgnoreCase) || string.Equals(stem, bare, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.ChangeExtension(key, null), bare, StringComparison.OrdinalIgnoreCase))
                {
                    return key;
                }
            }
            return null;
        }

        private Object LoadKey(string key)
        {
            Object cached;
            if (m_LoadedAssets.TryGetValue(key, out cached) && cached != null) return cached;
            string name = Path.GetFileNameWithoutExtension(key.Substring(key.LastIndexOf('/') + 1));
            return AssetStore.Parse(m_Assets[key], name, m_Name + ":" + key, ResolveReference, obj => m_LoadedAssets[key] = obj);
        }

        private Object ResolveReference(string path)
        {
            string key = FindKey(path);
            return key != null ? LoadKey(key) : AssetStore.Load(path);
        }

        public string[] GetAllScenePaths()
        {
            return (string[])m_Scenes.Clone();
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public Object LoadAsset(string name, Type type)
        {
            EnsureAlive();
            string key = FindKey(name);
            return key == null ? null : AssetStore.Adapt(LoadKey(key), type);
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return LoadAssetAsync(name, typeof(Object));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            return LoadAssetAsync(name, typeof(T));
        }

        /// <summary>
        /// The asset is loaded at once, before the request is returned, unlike Unity, which loads
        /// it in the background while the request is pending.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            Object asset = LoadAsset(name, type);
            var request = new AssetBundleRequest(asset, asset == null ? new Object[0] : new[] { asset });
            request.Schedule();
            return request;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in LoadAllAssets(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        public Object[] LoadAllAssets(Type type)
        {
            EnsureAlive();
            var list = new List<Object>();
            foreach (string key in new List<string>(m_Assets.Keys))
            {
                Object asset = AssetStore.Adapt(LoadKey(key), type);
                if (asset != null) list.Add(asset);
            }
            return list.ToArray();
        }

        // unloadAllLoadedObjects = true also destroys the assets loaded from this bundle.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_Destroyed) return;
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_LoadedAssets.Values)
                {
                    if (asset != null) Lifecycle.DestroyNow(asset);
                }
            }
            m_LoadedAssets.Clear();
            s_Loaded.Remove(this);
            m_Destroyed = true;
        }

        // The path of a scene by name if a loaded bundle lists it.
        internal static string FindScenePath(string sceneName)
        {
            foreach (AssetBundle bundle in s_Loaded)
            {
                foreach (string path in bundle.m_Scenes)
                {
                    if (string.Equals(Path.GetFileNameWithoutExtension(path), sceneName, StringComparison.OrdinalIgnoreCase)) return path;
                }
            }
            return null;
        }

        internal static void ClearAll()
        {
            foreach (AssetBundle bundle in s_Loaded) bundle.m_Destroyed = true;
            s_Loaded.Clear();
        }
    }
}
