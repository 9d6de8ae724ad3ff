/*
 * Holds references to Unity objects on a game object that outlives scene loads, so anything added
 * stays referenced by a live component until removed. AddReference appends an object only if it is
 * absent, and RemoveReference drops every matching entry.
 */
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Managers.ResourceGuard
{
    public class ResourceGuard : MonoBehaviour
    {
        #region Fields

        public Object[] ReferencedObjects = {};

        #endregion

        #region Unity messages

        public void Awake()
        {
            // Detaching comes first because DontDestroyOnLoad works only on root objects; left
            // under a parent, the guard would go down with that parent's scene.
            gameObject.transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
        }

        #endregion

        #region Public Methods

        public void AddReference(Object obj)
        {
            if (Array.IndexOf(ReferencedObjects, obj) < 0)
            {
                Array.Resize(ref ReferencedObjects, ReferencedObjects.Length + 1);
                ReferencedObjects[ReferencedObjects.Length - 1] = obj;
            }
        }

        public void RemoveReference(Object obj)
        {
            ReferencedObjects = ReferencedObjects.Where(x => x != obj).ToArray();
        }

        #endregion
    }
}
