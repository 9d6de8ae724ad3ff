// Stand-in for Unity's player loop (Unity engine): the static EngineLoop class that tests and the player use to run frames, reset and quit.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives the engine stand-in. One Frame(): clock +1/60 s (times Time.timeScale), pending scene loads,
    /// pending async operations, Start of newly enabled scripts, Update, callbacks posted from other threads
    /// (WebClient events...), coroutines, LateUpdate,
    /// end-of-frame coroutines, then the destroy queue.
    /// </summary>
    public static class EngineLoop
    {
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        private static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        private static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        private static readonly UnitySynchronizationContext s_Context = new UnitySynchronizationContext();

        internal static bool s_InFrame;
        internal static bool s_InEndOfFrame;

        /// <summary>Raised by Reset() after the engine is torn down, so that other stand-ins clear their statics.</summary>
        public static event Action Resetting;

        /// <summary>True once Quit() (or Application.Quit) has run.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>
        /// Frames advance only when this method is called, unlike Unity, whose player loop runs
        /// frame after frame on its own. A call made from inside a frame throws instead of nesting.
        /// </summary>
        public static void Frame()
        {
            if (s_InFrame) throw new InvalidOperationException("EngineLoop.Frame() called from inside a frame.");
            s_InFrame = true;
            s_InEndOfFrame = false;
            // The thread that runs frames keeps it, as Unity's main thread does, so work started between frames posts back too.
            System.Threading.SynchronizationContext.SetSynchronizationContext(s_Context);
            try
            {
                Time.BeginFrame();
                SceneManager.ProcessPendingLoads();
                PollOperations();
                RunStarts();
                RunMessage(false);
                s_Context.Execute();
                CoroutineScheduler.RunStep(false);
                RunMessage(true);
                s_InEndOfFrame = true;
                CoroutineScheduler.RunStep(true);
                ProcessDestroyQueue();
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
            }
            finally
            {
                s_InFrame = false;
                s_InEndOfFrame = false;
            }
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Runs frames until cond() is true (checked before the first frame and after each one).</summary>
        public static bool RunUntil(Func<bool> cond, int maxFrames = 3600)
        {
            if (cond()) return true;
            for (int i = 0; i < maxFrames; i++)
            {
                Frame();
                if (cond()) return true;
            }
            return false;
        }

        /// <summary>Sends OnApplicationPause(paused) to every active script.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_IsEnabledActive) continue;
                Lifecycle.Messages m = Lifecycle.GetMessages(mb);
                if (m.OnApplicationPause != null) Lifecycle.Call(mb, m.OnApplicationPause, new object[] { paused });
            }
        }

        /// <summary>Sends OnApplicationQuit, raises Application.quitting, saves PlayerPrefs and sets HasQuit.</summary>
        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_IsEnabledActive) continue;
                Lifecycle.Messages m = Lifecycle.GetMessages(mb);
                if (m.OnApplicationQuit != null) Lifecycle.Call(mb, m.OnApplicationQuit);
            }
            Application.RaiseQuitting();
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Tears everything down for the next test: destroys all objects (OnDisable/OnDestroy), clears scenes,
        /// the clock, coroutines, async operations, asset caches and PlayerPrefs cache, then raises Resetting.
        /// </summary>
        public static void Reset()
        {
            if (s_InFrame) throw new InvalidOperationException("EngineLoop.Reset() called from inside a frame.");
            SceneManager.ResetAll();
            CoroutineScheduler.Clear();
            Lifecycle.ClearState();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_Operations.Clear();
            s_DestroyQueue.Clear();
            s_Context.Clear();
            Time.ResetClock();
            AssetStore.Clear();
            AssetBundle.ClearAll();
            PlayerPrefs.ClearCache();
            Application.ResetState();
            Random.ResetState();
            HasQuit = false;
            Action handlers = Resetting;
            if (handlers == null) return;
            foreach (Action h in handlers.GetInvocationList())
            {
                try
                {
                    h();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // ---- internals used by the other engine classes ----

        internal static void Register(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
        }

        internal static void AddPendingStart(MonoBehaviour mb)
        {
            if (!s_PendingStart.Contains(mb)) s_PendingStart.Add(mb);
        }

        internal static void AddAsyncOperation(AsyncOperation op)
        {
            s_Operations.Add(op);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, delay)));
        }

        private static void PollOperations()
        {
            if (s_Operations.Count == 0) return;
            foreach (AsyncOperation op in s_Operations.ToArray())
            {
                bool done;
                try
                {
                    done = op.Poll();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (!done) continue;
                s_Operations.Remove(op);
                op.Finish();
            }
        }

        private static void RunStarts()
        {
            for (int guard = 0; s_PendingStart.Count > 0 && guard < 100; guard++)
            {
                MonoBehaviour[] batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in batch) Lifecycle.RunStart(mb);
            }
        }

        private static void RunMessage(bool late)
        {
            int count = s_Behaviours.Count;
            for (int i = 0; i < count && i < s_Behaviours.Count; i++)
            {
                MonoBehaviour mb = s_Behaviours[i];
                if (mb.m_Destroyed || !mb.m_StartCalled || !mb.m_IsEnabledActive) continue;
                Lifecycle.Messages m = Lifecycle.GetMessages(mb);
                Action call = late ? mb.m_LateUpdateCall : mb.m_UpdateCall;
                if (call == null)
                {
                    System.Reflection.MethodInfo method = late ? m.LateUpdate : m.Update;
                    if (method == null) continue;
                    if (method.ReturnType == typeof(void))
                    {
                        call = (Action)Delegate.CreateDelegate(typeof(Action), mb, method);
                        if (late) mb.m_LateUpdateCall = call;
                        else mb.m_UpdateCall = call;
                    }
                    else
                    {
                        Lifecycle.Call(mb, method);
                        continue;
                    }
                }
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void ProcessDestroyQueue()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = new List<Object>();
                for (int i = 0; i < s_DestroyQueue.Count; i++)
                {
                    if (s_DestroyQueue[i].Value <= Time.s_Time + 1e-6)
                    {
                        due.Add(s_DestroyQueue[i].Key);
                        s_DestroyQueue.RemoveAt(i);
                        i--;
                    }
                }
                if (due.Count == 0) return;
                foreach (Object obj in due)
                {
                    if (obj.m_Destroyed) continue;
                    try
                    {
                        Lifecycle.DestroyNow(obj);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
