// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes as lists of root objects, loaded by name; contents come from the SceneManager.Populate hook.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        internal SceneData Data { get { return SceneManager.FindData(m_Handle); } }

        public string name { get { SceneData d = Data; return d == null ? null : d.Name; } }

        public string path { get { SceneData d = Data; return d == null ? null : d.Path; } }

        public bool isLoaded { get { SceneData d = Data; return d != null && d.IsLoaded; } }

        public bool IsValid() { return Data != null; }

        public GameObject[] GetRootGameObjects()
        {
            SceneData d = Data;
            if (d == null || !d.IsLoaded) throw new ArgumentException("The scene is invalid or not loaded.");
            return d.Roots.ToArray();
        }

        public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Handle == rhs.m_Handle; }
        public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Handle != rhs.m_Handle; }
        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is Scene && Equals((Scene)other); }
        public override int GetHashCode() { return m_Handle; }
        public override string ToString() { return name ?? "(invalid scene)"; }
    }

    // The engine-side record of a scene: name, path and its root objects in order.
    internal sealed class SceneData
    {
        public readonly Scene Handle;
        public readonly string Name;
        public readonly string Path;
        public bool IsLoaded;
        public readonly List<GameObject> Roots = new List<GameObject>();

        public SceneData(int handle, string name, string path)
        {
            Handle = new Scene(handle);
            Name = name;
            Path = path;
        }

        public void AddRoot(GameObject go)
        {
            go.m_Scene = this;
            if (!Roots.Contains(go)) Roots.Add(go);
        }

        public void RemoveRoot(GameObject go)
        {
            Roots.Remove(go);
            if (go.m_Scene == this) go.m_Scene = null;
        }
    }

    public static class SceneManager
    {
        private const string DontDestroyOnLoadName = "DontDestroyOnLoad";

        private static readonly Dictionary<int, SceneData> s_ByHandle = new Dictionary<int, SceneData>();
        private static readonly List<SceneData> s_Loaded = new List<SceneData>();
        private static readonly List<PendingLoad> s_PendingLoads = new List<PendingLoad>();
        private static SceneData s_Active;
        private static SceneData s_DontDestroyOnLoad;
        // The scene being populated: objects created now go there.
        private static SceneData s_CreationTarget;
        private static int s_NextHandle;

        private sealed class PendingLoad
        {
            public string Name;
            public LoadSceneMode Mode;
        }

        // Stand-in hook: builds a just-created scene's objects (no scene files exist). Called with the new,
        // loaded scene before its objects wake; objects created meanwhile go into that scene.
        public static Action<Scene> Populate;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene()
        {
            return EnsureActive().Handle;
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData d = scene.Data;
            if (d == null || !d.IsLoaded || d == s_DontDestroyOnLoad)
            {
                throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
            }
            SetActive(d);
            return true;
        }

        // A loaded scene by name or path; an invalid scene if none.
        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData d in s_Loaded)
            {
                if (d.Name == name || d.Path == name) return d.Handle;
            }
            return default(Scene);
        }

        // Loads at the start of the next frame, as Unity does.
        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Any name is queued here and later loaded as a new scene that Populate fills. Unity
            // instead logs an error and loads nothing when the scene is not in the build settings
            // and not in a loaded asset bundle.
            s_PendingLoads.Add(new PendingLoad { Name = sceneName, Mode = mode });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new SceneLoadOperation(sceneName, mode);
            op.Schedule();
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData d = scene.Data;
            if (d == null || !d.IsLoaded || !s_Loaded.Contains(d)) return null;
            if (s_Loaded.Count == 1)
            {
                Debug.LogWarning("Unloading the last loaded scene " + d.Name + ", is not supported.");
                return null;
            }
            var op = new SceneUnloadOperation(d);
            op.Schedule();
            return op;
        }

        // ---- stand-in internals ----

        private sealed class SceneLoadOperation : AsyncOperation
        {
            private readonly string m_Name;
            private readonly LoadSceneMode m_Mode;

            public SceneLoadOperation(string name, LoadSceneMode mode)
            {
                m_Name = name;
                m_Mode = mode;
            }

            protected internal override bool Poll()
            {
                if (!allowSceneActivation)
                {
                    SetProgress(0.9f);
                    return false;
                }
                if (!base.Poll()) return false;
                DoLoad(m_Name, m_Mode);
                return true;
            }
        }

        private sealed class SceneUnloadOperation : AsyncOperation
        {
            private readonly SceneData m_Scene;

            public SceneUnloadOperation(SceneData scene)
            {
                m_Scene = scene;
            }

            protected internal override bool Poll()
            {
                if (!base.Poll()) return false;
                if (m_Scene.IsLoaded) DoUnload(m_Scene);
                return true;
            }
        }

        internal static SceneData FindData(int handle)
        {
            if (handle == 0) return null;
            SceneData d;
            return s_ByHandle.TryGetValue(handle, out d) ? d : null;
        }

        private static SceneData CreateScene(string name, string path)
        {
            var d = new SceneData(++s_NextHandle, name, path);
            d.IsLoaded = true;
            s_ByHandle[s_NextHandle] = d;
            return d;
        }

        // Unity always has a scene; before any load, objects go to an empty untitled one.
        private static SceneData EnsureActive()
        {
            if (s_Active == null)
            {
                SceneData d = CreateScene(string.Empty, string.Empty);
                s_Loaded.Add(d);
                s_Active = d;
            }
            return s_Active;
        }

        private static void SetActive(SceneData d)
        {
            if (s_Active == d) return;
            Scene previous = s_Active != null ? s_Active.Handle : default(Scene);
            s_Active = d;
            if (activeSceneChanged != null) activeSceneChanged(previous, d.Handle);
        }

        internal static void AddCreatedRoot(GameObject go)
        {
            (s_CreationTarget ?? EnsureActive()).AddRoot(go);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (root.m_IsAsset) return;
            if (s_DontDestroyOnLoad == null)
            {
                s_DontDestroyOnLoad = CreateScene(DontDestroyOnLoadName, string.Empty);
            }
            if (root.m_Scene == s_DontDestroyOnLoad) return;
            if (root.m_Scene != null) root.m_Scene.RemoveRoot(root);
            s_DontDestroyOnLoad.AddRoot(root);
        }

        internal static string ResolvePath(string nameOrPath, out string name)
        {
            if (nameOrPath.Contains("/") || nameOrPath.EndsWith(".unity", StringComparison.OrdinalIgnoreCase))
            {
                string p = nameOrPath.EndsWith(".unity", StringComparison.OrdinalIgnoreCase) ? nameOrPath : nameOrPath + ".unity";
                name = System.IO.Path.GetFileNameWithoutExtension(p);
                return p;
            }
            name = nameOrPath;
            string fromBundle = AssetBundle.FindScenePath(nameOrPath);
            // A plain name that no asset bundle knows always gets a made-up path under
            // Assets/Scenes. In Unity, a scene's path is where the scene file really sits in the
            // project.
            return fromBundle ?? "Assets/Scenes/" + nameOrPath + ".unity";
        }

        internal static void ProcessPendingLoads()
        {
            if (s_PendingLoads.Count == 0) return;
            PendingLoad[] loads = s_PendingLoads.ToArray();
            s_PendingLoads.Clear();
            foreach (PendingLoad load in loads) DoLoad(load.Name, load.Mode);
        }

        private static void DoLoad(string nameOrPath, LoadSceneMode mode)
        {
            string name;
            string path = ResolvePath(nameOrPath, out name);
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Loaded.ToArray()) DoUnload(old, true);
            }
            SceneData d = CreateScene(name, path);
            s_Loaded.Add(d);
            if (mode == LoadSceneMode.Single || s_Active == null) SetActive(d);

            SceneData previousTarget = s_CreationTarget;
            s_CreationTarget = d;
            Lifecycle.Suspend();
            try
            {
                if (Populate != null) Populate(d.Handle);
            }
            finally
            {
                s_CreationTarget = previousTarget;
                Lifecycle.Resume();
            }
            if (sceneLoaded != null) sceneLoaded(d.Handle, mode);
        }

        private static void DoUnload(SceneData d, bool forSingleLoad = false)
        {
            foreach (GameObject root in d.Roots.ToArray())
            {
                if (!root.m_Destroyed) Lifecycle.DestroyNow(root);
            }
            d.Roots.Clear();
            d.IsLoaded = false;
            s_Loaded.Remove(d);
            if (s_Active == d)
            {
                s_Active = null;
                if (!forSingleLoad && s_Loaded.Count > 0) SetActive(s_Loaded[0]);
            }
            if (sceneUnloaded != null) sceneUnloaded(d.Handle);
            s_ByHandle.Remove(d.Handle.m_Handle);
        }

        // Roots of the loaded scenes and of DontDestroyOnLoad, in order.
        internal static IEnumerable<GameObject> EnumerateLiveRoots()
        {
            foreach (SceneData d in s_Loaded.ToArray())
            {
                foreach (GameObject root in d.Roots.ToArray())
                {
                    if (!root.m_Destroyed) yield return root;
                }
            }
            if (s_DontDestroyOnLoad != null)
            {
                foreach (GameObject root in s_DontDestroyOnLoad.Roots.ToArray())
                {
                    if (!root.m_Destroyed) yield return root;
                }
            }
        }

        // Objects of a type (GameObjects, components or interfaces) in loaded scenes, active ones unless asked.
        internal static IEnumerable<Object> EnumerateLiveObjects(Type type, bool includeInactive)
        {
            bool wantsGameObjects = type.IsAssignableFrom(typeof(GameObject));
            var stack = new Stack<GameObject>();
            foreach (GameObject root in EnumerateLiveRoots())
            {
                stack.Clear();
                stack.Push(root);
                while (stack.Count > 0)
                {
                    GameObject go = stack.Pop();
                    if (go.m_Destroyed || (!includeInactive && !go.m_ActiveSelf)) continue;
                    if (wantsGameObjects) yield return go;
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                    }
                    List<Transform> children = go.m_Transform.m_Children;
                    for (int i = children.Count - 1; i >= 0; i--) stack.Push(children[i].m_GameObject);
                }
            }
        }

        internal static void ResetAll()
        {
            foreach (GameObject root in new List<GameObject>(EnumerateLiveRoots()))
            {
                try
                {
                    if (!root.m_Destroyed) Lifecycle.DestroyNow(root);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            s_ByHandle.Clear();
            s_Loaded.Clear();
            s_PendingLoads.Clear();
            s_Active = null;
            s_DontDestroyOnLoad = null;
            s_CreationTarget = null;
            Populate = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
