// Stand-in for Unity's UnitySynchronizationContext (Unity engine): callbacks posted from other threads run on the main thread in the next frame.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// SynchronizationContext.Current of the thread that runs EngineLoop.Frame() (from its first frame on), so that work
    /// it starts (WebClient events, awaited tasks) posts its callbacks back to the frame loop, which runs them after Update.
    /// As with the web request stand-in, a frame stands for 1/60 s: while an operation started here is still running and
    /// nothing has been posted, the frame gives it up to that much real time.
    /// </summary>
    internal sealed class UnitySynchronizationContext : SynchronizationContext
    {
        private static readonly TimeSpan FrameWait = TimeSpan.FromMilliseconds(1000.0 / 60.0);

        private readonly Queue<KeyValuePair<SendOrPostCallback, object>> m_Posted = new Queue<KeyValuePair<SendOrPostCallback, object>>();
        private int m_Running;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (m_Posted)
            {
                m_Posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
                Monitor.PulseAll(m_Posted);
            }
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref m_Running);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref m_Running);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        // Runs the callbacks posted before this call; later posts wait for the next frame.
        internal void Execute()
        {
            KeyValuePair<SendOrPostCallback, object>[] batch;
            lock (m_Posted)
            {
                if (m_Posted.Count == 0 && Volatile.Read(ref m_Running) > 0) Monitor.Wait(m_Posted, FrameWait);
                batch = m_Posted.ToArray();
                m_Posted.Clear();
            }
            foreach (KeyValuePair<SendOrPostCallback, object> posted in batch)
            {
                try
                {
                    posted.Key(posted.Value);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal void Clear()
        {
            lock (m_Posted) m_Posted.Clear();
            Interlocked.Exchange(ref m_Running, 0);
        }
    }
}
