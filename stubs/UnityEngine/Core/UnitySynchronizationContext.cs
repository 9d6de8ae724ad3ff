// Stand-in for Unity's UnitySynchronizationContext (Unity engine): callbacks posted from other threads run on the main thread in the next frame.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// SynchronizationContext.Current while EngineLoop.Frame() runs, so that work started in a frame (WebClient
    /// events, awaited tasks) posts its callbacks back to the frame loop, which runs them after Update.
    /// </summary>
    internal sealed class UnitySynchronizationContext : SynchronizationContext
    {
        private readonly Queue<KeyValuePair<SendOrPostCallback, object>> m_Posted = new Queue<KeyValuePair<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (m_Posted) m_Posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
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
        }
    }
}
