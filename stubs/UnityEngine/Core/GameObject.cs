// Stand-in for UnityEngine.GameObject (Unity engine): component holder with active state, tag, layer and scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal string m_Tag = "Untagged";
        // Set on the objects of a loaded asset (prefab): they live in no scene and get no messages.
        internal bool m_IsAsset;
        // The scene of a root object (children use their root's).
        internal SceneData m_Scene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            m_Name = name;
            m_Transform = new Transform();
            m_Transform.AttachTo(this);
            SceneManager.AddCreatedRoot(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            if (components == null) return;
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        // Creation used by the asset loader and Instantiate: no scene, no messages.
        internal GameObject(string name, bool rectTransform, bool isAsset)
        {
            m_Name = name;
            m_IsAsset = isAsset;
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            m_Transform.AttachTo(this);
        }

        public Transform transform
        {
            get
            {
                EnsureAlive();
                return m_Transform;
            }
        }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                Transform t = m_Transform;
                while (t != null)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                    t = t.m_Parent;
                }
                return true;
            }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored, and null or empty becomes "Untagged"; Unity instead throws
            // when the tag is not defined in the project's tag list.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        /// <summary>
        /// Any int is stored here; Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        public Scene scene
        {
            get
            {
                SceneData data = RootObject.m_Scene;
                return data == null ? default(Scene) : data.Handle;
            }
        }

        internal GameObject RootObject
        {
            get
            {
                Transform t = m_Transform;
                while (t.m_Parent != null) t = t.m_Parent;
                return t.m_GameObject;
            }
        }

        /// <summary>
        /// Compares strings only; Unity also logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            EnsureAlive();
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool nowActive = activeInHierarchy;
            if (!wasActive && nowActive) Lifecycle.Activate(this);
            else if (wasActive && !nowActive) Lifecycle.Deactivate(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            EnsureAlive();
            if (componentType == null) throw new ArgumentNullException("componentType");
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType.FullName);
                return null;
            }
            if (componentType == typeof(Transform)) return m_Transform;
            if (typeof(RectTransform).IsAssignableFrom(componentType))
            {
                if (m_Transform is RectTransform) return m_Transform;
                return ReplaceTransformWithRect();
            }
            if (Attribute.IsDefined(componentType, typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because it disallows multiple components of the same type.");
                return null;
            }
            foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var req = (RequireComponent)attr;
                foreach (Type rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
                }
            }
            Component component = Lifecycle.CreateComponentInstance(componentType);
            component.AttachTo(this);
            if (!m_IsAsset && activeInHierarchy) Lifecycle.WakeComponent(component);
            return component;
        }

        private RectTransform ReplaceTransformWithRect()
        {
            Transform old = m_Transform;
            var rt = new RectTransform();
            rt.m_GameObject = this;
            rt.TakeOverFrom(old);
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            EnsureAlive();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            CollectComponents(typeof(T), list);
            return list.ToArray();
        }

        internal void CollectComponents<T>(Type type, List<T> results)
        {
            EnsureAlive();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) results.Add((T)(object)c);
            }
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            EnsureAlive();
            return FindInChildren(this, type, true, includeInactive, true);
        }

        // The object asked is always searched and activity is judged below it, so that the game's installers find
        // the parts of a prefab copy that Zenject keeps inactive while it injects it.
        private static Component FindInChildren(GameObject go, Type type, bool parentActive, bool includeInactive, bool asked = false)
        {
            bool active = parentActive && (asked || go.m_ActiveSelf);
            if (!includeInactive && !active) return null;
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                Component found = FindInChildren(child.m_GameObject, type, active, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            EnsureAlive();
            results.Clear();
            CollectInChildren(this, typeof(T), true, includeInactive, results, true);
        }

        /// <summary>
        /// Like FindInChildren, the collection ignores whether the asked object or its parents are
        /// active, whereas Unity skips, unless includeInactive is true, every object not active in
        /// the hierarchy, including the asked object itself.
        /// </summary>
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            EnsureAlive();
            var list = new List<Component>();
            CollectInChildren(this, type, true, includeInactive, list, true);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, Type type, bool parentActive, bool includeInactive, List<T> results, bool asked = false)
        {
            bool active = parentActive && (asked || go.m_ActiveSelf);
            if (!includeInactive && !active) return;
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) results.Add((T)(object)c);
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectInChildren(child.m_GameObject, type, active, includeInactive, results);
            }
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T), false);
        }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            EnsureAlive();
            Transform t = m_Transform;
            while (t != null)
            {
                GameObject go = t.m_GameObject;
                if (includeInactive || go.activeInHierarchy)
                {
                    foreach (Component c in go.m_Components)
                    {
                        if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
                    }
                }
                t = t.m_Parent;
            }
            return null;
        }

        // ---- static finds (active objects in loaded scenes) ----

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                string trimmed = name.TrimStart('/');
                int slash = trimmed.IndexOf('/');
                string rootName = slash < 0 ? trimmed : trimmed.Substring(0, slash);
                foreach (GameObject root in SceneManager.EnumerateLiveRoots())
                {
                    if (root.m_Name != rootName || !root.activeInHierarchy) continue;
                    if (slash < 0) return root;
                    Transform found = root.m_Transform.Find(trimmed.Substring(slash + 1));
                    if (found != null && found.m_GameObject.activeInHierarchy) return found.m_GameObject;
                }
                return null;
            }
            foreach (Object o in SceneManager.EnumerateLiveObjects(typeof(GameObject), false))
            {
                if (o.m_Name == name) return (GameObject)o;
            }
            return null;
        }

        /// <summary>
        /// Returns null when no object matches; Unity throws when the tag is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (Object o in SceneManager.EnumerateLiveObjects(typeof(GameObject), false))
            {
                if (((GameObject)o).m_Tag == tag) return (GameObject)o;
            }
            return null;
        }
    }
}
