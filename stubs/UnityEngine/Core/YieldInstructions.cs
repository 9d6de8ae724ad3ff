// Stand-in for UnityEngine's yield instructions and async operations (Unity engine): values a coroutine can wait on.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // Handle of a running coroutine; yielding it waits until it ends.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly System.Collections.Generic.Stack<IEnumerator> m_Stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool m_Done;
        internal CoroutineScheduler.Wait m_Wait;
        internal double m_WaitUntil;
        internal int m_WaitFrame;
        internal Coroutine m_WaitCoroutine;
        internal AsyncOperation m_WaitOperation;

        internal Coroutine()
        {
        }
    }

    // Waits the given seconds of scaled game time.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    // An operation that finishes on a later frame. The stand-in polls pending operations at the start of
    // every frame (EngineLoop); subclasses override Poll to decide when they are done.
    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;
        private float m_Progress;
        private Action<AsyncOperation> m_Completed;
        internal int m_ReadyFrame;

        protected internal AsyncOperation()
        {
            allowSceneActivation = true;
        }

        public bool isDone { get { return m_IsDone; } }

        public float progress { get { return m_IsDone ? 1f : m_Progress; } }

        public bool allowSceneActivation { get; set; }

        // A handler added after completion runs at once, as in Unity.
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone)
                {
                    value(this);
                    return;
                }
                m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        // Starts polling: by default the operation finishes at the start of the frame after
        // `framesDelay` frames (1 = next frame).
        protected internal void Schedule(int framesDelay = 1)
        {
            m_ReadyFrame = Time.s_FrameCount + Math.Max(1, framesDelay);
            EngineLoop.AddAsyncOperation(this);
        }

        // Called once per frame while pending; returns true when the operation is finished.
        protected internal virtual bool Poll()
        {
            return Time.s_FrameCount >= m_ReadyFrame;
        }

        protected internal void SetProgress(float value)
        {
            m_Progress = value;
        }

        // Marks the operation done and raises `completed`.
        protected internal void Finish()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            m_Progress = 1f;
            Action<AsyncOperation> handlers = m_Completed;
            m_Completed = null;
            if (handlers == null) return;
            foreach (Action<AsyncOperation> h in handlers.GetInvocationList())
            {
                try
                {
                    h(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        internal ResourceRequest(Object asset)
        {
            m_Asset = asset;
        }

        public Object asset { get { return m_Asset; } }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_AssetBundle;

        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            m_AssetBundle = bundle;
        }

        public AssetBundle assetBundle { get { return isDone ? m_AssetBundle : null; } }
    }

    public class AssetBundleRequest : ResourceRequest
    {
        internal AssetBundleRequest(Object asset, Object[] allAssets) : base(asset)
        {
        }
    }
}
