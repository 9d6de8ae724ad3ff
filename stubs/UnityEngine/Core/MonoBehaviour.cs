// Stand-in for UnityEngine.MonoBehaviour (Unity engine): script component with reflected messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_AwakeCalled;
        // True while OnEnable has run and OnDisable has not (enabled and active in hierarchy).
        internal bool m_IsEnabledActive;
        internal bool m_StartCalled;
        internal bool m_DestroyCalled;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal Lifecycle.Messages m_Messages;
        internal Action m_UpdateCall;
        internal Action m_LateUpdateCall;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            EnsureAlive();
            if (!m_GameObject.activeInHierarchy || m_GameObject.m_IsAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineScheduler.Start(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (ReferenceEquals(c.m_Root, routine)) CoroutineScheduler.Stop(c);
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null)
            {
                Debug.LogError("StopCoroutine called with a null Coroutine.");
                return;
            }
            if (routine.m_Owner == this) CoroutineScheduler.Stop(routine);
        }
    }
}
