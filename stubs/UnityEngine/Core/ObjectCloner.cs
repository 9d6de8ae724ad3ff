// Stand-in for Unity's Object.Instantiate (Unity engine): deep copy of a GameObject tree with references inside the tree remapped.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceComponent != null) sourceGo = sourceComponent.m_GameObject;
            if (sourceGo == null) return CloneAsset(original);

            var remap = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(sourceGo, null, remap);
            copy.m_Name = sourceGo.m_Name + "(Clone)";
            var visited = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (KeyValuePair<Object, Object> pair in remap)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    SerializedFields.CopyFields(pair.Key, pair.Value, remap, visited);
                }
            }

            Transform source = sourceGo.m_Transform;
            Transform t = copy.m_Transform;
            if (parent != null && !parent.m_Destroyed)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            else
            {
                parent = null;
                SceneManager.AddCreatedRoot(copy);
            }

            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation ?? Quaternion.identity;
            }
            else if ((parent != null && worldPositionStays) || (parent == null && source.m_Parent != null))
            {
                Vector3 scale = source.lossyScale;
                t.position = source.position;
                t.rotation = source.rotation;
                Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
                t.localScale = new Vector3(ps.x != 0f ? scale.x / ps.x : scale.x, ps.y != 0f ? scale.y / ps.y : scale.y,
                    ps.z != 0f ? scale.z / ps.z : scale.z);
            }

            if (copy.activeInHierarchy) Lifecycle.Activate(copy);
            return sourceComponent != null ? remap[sourceComponent] : copy;
        }

        // Structure only: objects, transforms and component instances; field values come after.
        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> remap)
        {
            var go = new GameObject(source.m_Name, source.m_Transform is RectTransform, false);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.m_Tag = source.m_Tag;
            go.layer = source.layer;
            go.isStatic = source.isStatic;
            remap[source] = go;
            remap[source.m_Transform] = go.m_Transform;
            go.m_Transform.CopyLocalState(source.m_Transform);
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = Lifecycle.CreateComponentInstance(c.GetType());
                copy.AttachTo(go);
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                remap[c] = copy;
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                if (child.m_Destroyed) continue;
                CloneTree(child.m_GameObject, go.m_Transform, remap);
            }
            return go;
        }

        // ScriptableObjects and other non-scene objects: a new instance with the serialized fields copied.
        private static Object CloneAsset(Object original)
        {
            Type type = original.GetType();
            Object copy = original is ScriptableObject
                ? ScriptableObject.CreateRaw(type)
                : (Object)SerializedFields.CreateInstance(type);
            var remap = new Dictionary<Object, Object> { { original, copy } };
            SerializedFields.CopyFields(original, copy, remap, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            copy.m_Name = original.name + "(Clone)";
            return copy;
        }
    }
}
