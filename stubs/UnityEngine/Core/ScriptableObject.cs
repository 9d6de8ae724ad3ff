// Stand-in for UnityEngine.ScriptableObject (Unity engine): data objects; assets come from the JSON asset loader.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
        }

        // Creates an instance and sends Awake and OnEnable as Unity does (loaded assets get none).
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = CreateRaw(type);
            if (so == null) return null;
            so.SendMessage("Awake");
            so.SendMessage("OnEnable");
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        // No messages: used for loaded assets and clones.
        internal static ScriptableObject CreateRaw(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + type + " couldn't be created because it is not a ScriptableObject type.");
                return null;
            }
            try
            {
                return (ScriptableObject)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return (ScriptableObject)RuntimeHelpers.GetUninitializedObject(type);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        private bool m_Awake;

        private void SendMessage(string message)
        {
            if (message == "Awake") m_Awake = true;
            for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m == null || m.IsAbstract) continue;
                try
                {
                    m.Invoke(this, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                return;
            }
        }

        internal void SendDestroyMessages()
        {
            if (!m_Awake) return;
            m_Awake = false;
            SendMessage("OnDisable");
            SendMessage("OnDestroy");
        }
    }
}
