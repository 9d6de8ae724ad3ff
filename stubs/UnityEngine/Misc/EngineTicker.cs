// Stand-in helper for the engine's own per-frame component updates (Unity engine): advances audio, animators and particle systems once per frame and notices their objects turning on and off.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal interface IEngineTicked
    {
        // Called once at the start of every frame, after the clock has advanced.
        void EngineTick();
    }

    internal static class EngineTicker
    {
        private static readonly List<Component> s_Items = new List<Component>();
        private static TickOperation s_Operation;
        private static bool s_Subscribed;

        // A pending operation that never finishes: the engine loop polls it at the start of each frame.
        private sealed class TickOperation : AsyncOperation
        {
            protected internal override bool Poll()
            {
                if (!ReferenceEquals(s_Operation, this)) return true;
                Tick();
                return false;
            }
        }

        internal static void Register(Component component)
        {
            if (!s_Subscribed)
            {
                s_Subscribed = true;
                EngineLoop.Resetting += () =>
                {
                    s_Items.Clear();
                    s_Operation = null;
                };
            }
            s_Items.Add(component);
            if (s_Operation == null)
            {
                s_Operation = new TickOperation();
                s_Operation.Schedule(1);
            }
        }

        // Whether the component takes part in the frame: a live, non-asset object.
        internal static bool IsLive(Component c)
        {
            if (c.m_Destroyed) return false;
            GameObject go = c.m_GameObject;
            return go != null && !go.m_Destroyed && !go.m_IsAsset;
        }

        private static void Tick()
        {
            Component[] items = s_Items.ToArray();
            bool anyDead = false;
            foreach (Component c in items)
            {
                if (c.m_Destroyed || (c.m_GameObject != null && c.m_GameObject.m_Destroyed))
                {
                    anyDead = true;
                    continue;
                }
                if (!IsLive(c)) continue;
                try
                {
                    ((IEngineTicked)c).EngineTick();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            if (anyDead) s_Items.RemoveAll(c => c.m_Destroyed || (c.m_GameObject != null && c.m_GameObject.m_Destroyed));
        }
    }
}
