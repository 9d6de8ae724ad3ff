// Stand-in for UnityEngine.Component and Behaviour (Unity engine): attached parts of a GameObject, enabled flag.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject
        {
            get
            {
                EnsureAlive();
                return m_GameObject;
            }
        }

        public Transform transform
        {
            get
            {
                EnsureAlive();
                return m_GameObject.m_Transform;
            }
        }

        internal override string GetNameInternal()
        {
            return m_GameObject != null ? m_GameObject.GetNameInternal() : (m_Name ?? string.Empty);
        }

        internal override void SetNameInternal(string value)
        {
            if (m_GameObject != null) m_GameObject.SetNameInternal(value);
            else m_Name = value;
        }

        internal virtual void AttachTo(GameObject go)
        {
            m_GameObject = go;
            go.m_Components.Add(this);
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return gameObject.GetComponentsInChildren(t, includeInactive); }

        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Lifecycle.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            // A script counts only once it has been enabled (OnEnable ran), as in Unity: false in Awake.
            get { return !m_Destroyed && m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && (!(this is MonoBehaviour mb) || mb.m_IsEnabledActive); }
        }
    }
}
