// Stand-in for UnityEngine.Transform (Unity engine): hierarchy and position/rotation/scale composition, no renderer.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        private bool m_HasChanged = true;

        internal Transform()
        {
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get
            {
                EnsureAlive();
                return m_Parent;
            }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            EnsureAlive();
            if (ReferenceEquals(p, null) || p.m_Destroyed) p = null;
            if (p == m_Parent) return;
            for (Transform t = p; t != null; t = t.m_Parent)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot make a transform a child of itself or of its own children: " + name);
                    return;
                }
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            GameObject go = m_GameObject;
            bool wasActive = go.activeInHierarchy;
            SceneData scene = go.RootObject.m_Scene;

            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else if (go.m_Scene != null) go.m_Scene.RemoveRoot(go);
            go.m_Scene = null;

            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
            }
            else if (scene != null)
            {
                scene.AddRoot(go);
            }

            if (worldPositionStays)
            {
                SetLocalFromWorld(worldPos, worldRot, worldScale);
            }
            MarkChanged();

            bool nowActive = go.activeInHierarchy;
            if (!wasActive && nowActive) Lifecycle.Activate(go);
            else if (wasActive && !nowActive) Lifecycle.Deactivate(go);
        }

        private void SetLocalFromWorld(Vector3 worldPos, Quaternion worldRot, Vector3 worldScale)
        {
            if (m_Parent == null)
            {
                SetLocalPosition(worldPos);
                m_LocalRotation = worldRot;
                m_LocalScale = worldScale;
                return;
            }
            SetLocalPosition(m_Parent.InverseTransformPoint(worldPos));
            m_LocalRotation = Quaternion.Inverse(m_Parent.rotation) * worldRot;
            Vector3 ps = m_Parent.lossyScale;
            m_LocalScale = new Vector3(ps.x != 0f ? worldScale.x / ps.x : worldScale.x,
                ps.y != 0f ? worldScale.y / ps.y : worldScale.y,
                ps.z != 0f ? worldScale.z / ps.z : worldScale.z);
        }

        public Transform Find(string n)
        {
            if (n == null) return null;
            string[] parts = n.Split('/');
            Transform current = this;
            foreach (string part in parts)
            {
                if (part.Length == 0) continue;
                Transform next = null;
                if (part == "..")
                {
                    next = current.m_Parent;
                }
                else
                {
                    foreach (Transform child in current.m_Children)
                    {
                        if (!child.m_Destroyed && child.m_GameObject.m_Name == part)
                        {
                            next = child;
                            break;
                        }
                    }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public int GetSiblingIndex()
        {
            if (m_Parent != null) return m_Parent.m_Children.IndexOf(this);
            SceneData scene = m_GameObject.m_Scene;
            return scene != null ? scene.Roots.IndexOf(m_GameObject) : 0;
        }

        public void SetSiblingIndex(int index)
        {
            EnsureAlive();
            if (m_Parent != null)
            {
                List<Transform> list = m_Parent.m_Children;
                list.Remove(this);
                list.Insert(Mathf.Clamp(index, 0, list.Count), this);
            }
            else if (m_GameObject.m_Scene != null)
            {
                List<GameObject> list = m_GameObject.m_Scene.Roots;
                list.Remove(m_GameObject);
                list.Insert(Mathf.Clamp(index, 0, list.Count), m_GameObject);
            }
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void DetachChildren()
        {
            foreach (Transform child in m_Children.ToArray())
            {
                if (!child.m_Destroyed) child.SetParent(null, true);
            }
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++)
            {
                yield return m_Children[i];
            }
        }

        public bool hasChanged
        {
            get { return m_HasChanged; }
            set { m_HasChanged = value; }
        }

        internal void MarkChanged()
        {
            m_HasChanged = true;
            foreach (Transform child in m_Children) child.MarkChanged();
        }

        // ---- local values ----

        internal virtual Vector3 GetLocalPosition() { return m_LocalPosition; }

        internal virtual void SetLocalPosition(Vector3 value) { m_LocalPosition = value; }

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set
            {
                SetLocalPosition(value);
                MarkChanged();
            }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set
            {
                m_LocalRotation = value.normalized;
                MarkChanged();
            }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set
            {
                m_LocalRotation = Quaternion.Euler(value);
                MarkChanged();
            }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set
            {
                m_LocalScale = value;
                MarkChanged();
            }
        }

        // ---- world values ----

        public Vector3 position
        {
            get { return m_Parent == null ? GetLocalPosition() : m_Parent.TransformPoint(GetLocalPosition()); }
            set
            {
                SetLocalPosition(m_Parent == null ? value : m_Parent.InverseTransformPoint(value));
                MarkChanged();
            }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set
            {
                m_LocalRotation = (m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value).normalized;
                MarkChanged();
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            // This multiplies the local scales per axis and ignores rotations. In Unity,
            // lossyScale comes from the world matrix, so a rotated child under a parent with
            // non-uniform scale can give a different value there. SetLocalFromWorld divides by
            // this same per-axis product.
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        // Local point -> world point, through every parent.
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = GetLocalPosition() + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? v : m_Parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (local - GetLocalPosition());
            return new Vector3(m_LocalScale.x != 0f ? v.x / m_LocalScale.x : 0f,
                m_LocalScale.y != 0f ? v.y / m_LocalScale.y : 0f,
                m_LocalScale.z != 0f ? v.z / m_LocalScale.z : 0f);
        }

        // Instantiate: the raw local state (a RectTransform adds its rectangle).
        internal virtual void CopyLocalState(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            m_LocalRotation = source.m_LocalRotation;
            m_LocalScale = source.m_LocalScale;
        }

        internal void TakeOverFrom(Transform old)
        {
            m_Parent = old.m_Parent;
            m_Children.AddRange(old.m_Children);
            foreach (Transform child in m_Children) child.m_Parent = this;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
            SetLocalPosition(old.GetLocalPosition());
            m_LocalRotation = old.m_LocalRotation;
            m_LocalScale = old.m_LocalScale;
        }
    }
}
