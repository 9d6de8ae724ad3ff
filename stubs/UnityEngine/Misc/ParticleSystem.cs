// Stand-in for UnityEngine.ParticleSystem and its module handles (Unity engine): particles counted, born by rate and bursts and aged on the simulated clock, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemShapeType
    {
        Cone = 4,
        Circle = 10,
        Donut = 17,
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1,
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3,
    }

    public sealed class ParticleSystem : Component, IEngineTicked
    {
        // ---- value types of the modules ----

        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private ParticleSystemCurveMode m_Mode;
            [SerializeField] private float m_CurveMultiplier;
            [SerializeField] private float m_ConstantMin;
            [SerializeField] private float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_Mode = ParticleSystemCurveMode.Constant;
                m_CurveMultiplier = 0f;
                m_ConstantMin = 0f;
                m_ConstantMax = constant;
            }

            // No curves are kept, so a curve mode uses its multiplier.
            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve:
                    case ParticleSystemCurveMode.TwoCurves: return m_CurveMultiplier;
                    default: return m_ConstantMax;
                }
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct Burst
        {
            [SerializeField] private float m_Time;
            [SerializeField] private MinMaxCurve m_Count;
            [SerializeField] private int m_RepetitionCount;
            [SerializeField] private float m_RepetitionInterval;

            public float time { get { return m_Time; } set { m_Time = value; } }
            public MinMaxCurve count { get { return m_Count; } set { m_Count = value; } }
            public int cycleCount { get { return Math.Max(1, m_RepetitionCount); } set { m_RepetitionCount = value; } }
            public float repeatInterval { get { return m_RepetitionInterval; } set { m_RepetitionInterval = value; } }
        }

        // ---- module handles: structs that write through to the system ----

        public struct EmissionModule
        {
            internal ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem ps) { m_ParticleSystem = ps; }

            public bool enabled { get { return m_ParticleSystem.m_EmissionEnabled; } set { m_ParticleSystem.m_EmissionEnabled = value; } }
        }

        public struct ShapeModule
        {
            internal ParticleSystem m_ParticleSystem;

            internal ShapeModule(ParticleSystem ps) { m_ParticleSystem = ps; }

            public ParticleSystemShapeType shapeType { get { return m_ParticleSystem.m_ShapeType; } set { m_ParticleSystem.m_ShapeType = value; } }
            public float radius { get { return m_ParticleSystem.m_Radius; } set { m_ParticleSystem.m_Radius = value; } }
        }

        // ---- settings (Unity's defaults for a new system) ----

        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Looping = true;
        [SerializeField] private MinMaxCurve m_StartDelay = 0f;
        [SerializeField] private MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] private int m_MaxParticles = 1000;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_SimulationSpeed = 1f;
        [SerializeField] private bool m_UseUnscaledTime;
        [SerializeField] private bool m_EmissionEnabled = true;
        [SerializeField] private MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] private Burst[] m_Bursts = new Burst[0];
        [SerializeField] private ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        [SerializeField] private float m_Radius = 1f;

        // ---- run state ----

        private enum RunState
        {
            Stopped,
            Playing,
            // Stopped by Stop(): no longer playing, particles still alive.
            Stopping,
            Paused,
        }

        [NonSerialized] private RunState m_State = RunState.Stopped;
        [NonSerialized] private RunState m_StateBeforePause = RunState.Playing;
        [NonSerialized] private bool m_Emitting;
        [NonSerialized] private float m_PlayTime;
        [NonSerialized] private float m_Delay;
        [NonSerialized] private float m_EmitCarry;
        // Remaining life of each live particle, in seconds.
        [NonSerialized] private List<float> m_Particles = new List<float>();
        [NonSerialized] private bool m_WasActive;
        // Set by the game's own Play/Stop/Clear calls since the last frame tick.
        [NonSerialized] private bool m_TouchedSinceTick;

        public ParticleSystem()
        {
            EngineTicker.Register(this);
        }

        /// <summary>
        /// Unity's EmissionModule and ShapeModule expose many more settings, such as rateOverTime
        /// and bursts; in this stub emission gives only enabled and shape only shapeType and
        /// radius, so rate and bursts stay at their serialized values.
        /// </summary>
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public int particleCount { get { return m_Particles.Count; } }

        public bool isPlaying { get { return m_State == RunState.Playing; } }
        public bool isStopped { get { return m_State == RunState.Stopped; } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.PlaySelf();
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.StopSelf(stopBehavior);
        }

        /// <summary>
        /// Unity also lets Clear be called with no argument, acting on children by default; this
        /// stub offers only the form that takes the bool.
        /// </summary>
        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_TouchedSinceTick = true;
                ps.m_Particles.Clear();
                if (ps.m_State == RunState.Stopping) ps.m_State = RunState.Stopped;
            }
        }

        // ---- internals ----

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }

        private void PlaySelf()
        {
            m_TouchedSinceTick = true;
            if (m_State == RunState.Paused)
            {
                m_State = m_StateBeforePause;
                return;
            }
            if (m_State == RunState.Playing) return;
            if (!gameObject.activeInHierarchy) return;
            m_State = RunState.Playing;
            m_Emitting = true;
            m_PlayTime = 0f;
            m_EmitCarry = 0f;
            m_Delay = Math.Max(0f, m_StartDelay.Evaluate(0f, Random.value));
        }

        private void StopSelf(ParticleSystemStopBehavior stopBehavior)
        {
            m_TouchedSinceTick = true;
            m_Emitting = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) m_Particles.Clear();
            if (m_State == RunState.Stopped) return;
            m_State = m_Particles.Count > 0 ? RunState.Stopping : RunState.Stopped;
        }

        private void EmitParticles(int count)
        {
            for (int i = 0; i < count && m_Particles.Count < m_MaxParticles; i++)
            {
                float life = m_StartLifetime.Evaluate(0f, Random.value);
                if (life > 0f) m_Particles.Add(life);
            }
        }

        private void Step(float dt)
        {
            if (dt <= 0f) return;
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                m_Particles[i] -= dt;
                if (m_Particles[i] <= 0f) m_Particles.RemoveAt(i);
            }
            if (m_State == RunState.Playing && m_Emitting)
            {
                float t0 = m_PlayTime, t1 = m_PlayTime + dt;
                m_PlayTime = t1;
                float a = Math.Max(t0, m_Delay) - m_Delay;
                float b = t1 - m_Delay;
                if (!m_Looping) b = Math.Min(b, m_Duration);
                if (b > a && m_EmissionEnabled)
                {
                    m_EmitCarry += Math.Max(0f, m_RateOverTime.Evaluate(a, Random.value)) * (b - a);
                    int n = (int)m_EmitCarry;
                    m_EmitCarry -= n;
                    EmitParticles(n);
                    EmitBursts(a, b);
                }
                if (!m_Looping && t1 - m_Delay >= m_Duration) m_Emitting = false;
            }
            if (!m_Emitting && m_Particles.Count == 0 && (m_State == RunState.Playing || m_State == RunState.Stopping))
            {
                m_State = RunState.Stopped;
            }
        }

        // Bursts whose time falls in [a, b) of the emission timeline (cycles of `duration` when looping).
        private void EmitBursts(float a, float b)
        {
            if (m_Bursts == null || m_Bursts.Length == 0 || m_Duration <= 0f) return;
            int firstCycle = m_Looping ? (int)Math.Floor(a / m_Duration) : 0;
            int lastCycle = m_Looping ? (int)Math.Floor(b / m_Duration) : 0;
            for (int cycle = firstCycle; cycle <= lastCycle; cycle++)
            {
                float cycleStart = cycle * m_Duration;
                foreach (Burst burst in m_Bursts)
                {
                    for (int k = 0; k < burst.cycleCount; k++)
                    {
                        float local = burst.time + k * burst.repeatInterval;
                        if (local >= m_Duration) break;
                        float at = cycleStart + local;
                        if (at >= a && at < b) EmitParticles((int)Math.Round(burst.count.Evaluate(0f, Random.value)));
                    }
                }
            }
        }

        void IEngineTicked.EngineTick()
        {
            bool active = gameObject.activeInHierarchy;
            if (active != m_WasActive)
            {
                m_WasActive = active;
                if (active)
                {
                    // Play on awake, unless the game already played or stopped it after switching it on.
                    if (m_PlayOnAwake && m_State == RunState.Stopped && !m_TouchedSinceTick) PlaySelf();
                }
                else
                {
                    // An object switched off loses its particles and stops.
                    m_Particles.Clear();
                    m_Emitting = false;
                    m_State = RunState.Stopped;
                }
            }
            m_TouchedSinceTick = false;
            if (!active || m_State == RunState.Paused || m_State == RunState.Stopped) return;
            float dt = (m_UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * m_SimulationSpeed;
            Step(dt);
        }
    }
}
