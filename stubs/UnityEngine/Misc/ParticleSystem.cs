// Stand-in for UnityEngine.ParticleSystem and its module handles (Unity engine): particles counted, born by rate and bursts and aged on the simulated clock, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Hemisphere = 2,
        Cone = 4,
        Box = 5,
        Mesh = 6,
        ConeVolume = 7,
        Circle = 10,
        SingleSidedEdge = 12,
        MeshRenderer = 13,
        SkinnedMeshRenderer = 14,
        BoxShell = 15,
        BoxEdge = 16,
        Donut = 17,
        Rectangle = 18,
        Sprite = 19,
        SpriteRenderer = 20,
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

    public enum ParticleSystemGradientMode
    {
        Color = 0,
        Gradient = 1,
        TwoColors = 2,
        TwoGradients = 3,
        RandomColor = 4,
    }

    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
        Custom = 2,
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

            public MinMaxCurve(float min, float max)
            {
                m_Mode = ParticleSystemCurveMode.TwoConstants;
                m_CurveMultiplier = 0f;
                m_ConstantMin = min;
                m_ConstantMax = max;
            }

            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }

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

            public float Evaluate(float time) { return Evaluate(time, 1f); }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private ParticleSystemGradientMode m_Mode;
            [SerializeField] private Color m_ColorMin;
            [SerializeField] private Color m_ColorMax;

            public MinMaxGradient(Color color)
            {
                m_Mode = ParticleSystemGradientMode.Color;
                m_ColorMin = Color.black;
                m_ColorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                m_Mode = ParticleSystemGradientMode.TwoColors;
                m_ColorMin = min;
                m_ColorMax = max;
            }

            public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Color colorMin { get { return m_ColorMin; } set { m_ColorMin = value; } }
            public Color colorMax { get { return m_ColorMax; } set { m_ColorMax = value; } }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        [Serializable]
        public struct Burst
        {
            [SerializeField] private float m_Time;
            [SerializeField] private MinMaxCurve m_Count;
            [SerializeField] private int m_RepetitionCount;
            [SerializeField] private float m_RepetitionInterval;

            public Burst(float time, short count) : this(time, (float)count) { }

            public Burst(float time, MinMaxCurve count)
            {
                m_Time = time;
                m_Count = count;
                m_RepetitionCount = 1;
                m_RepetitionInterval = 0.01f;
            }

            public float time { get { return m_Time; } set { m_Time = value; } }
            public MinMaxCurve count { get { return m_Count; } set { m_Count = value; } }
            public int cycleCount { get { return Math.Max(1, m_RepetitionCount); } set { m_RepetitionCount = value; } }
            public float repeatInterval { get { return m_RepetitionInterval; } set { m_RepetitionInterval = value; } }
        }

        // ---- module handles: structs that write through to the system ----

        public struct MainModule
        {
            internal ParticleSystem m_ParticleSystem;

            internal MainModule(ParticleSystem ps) { m_ParticleSystem = ps; }

            public float duration { get { return m_ParticleSystem.m_Duration; } set { m_ParticleSystem.m_Duration = Math.Max(0.05f, value); } }
            public bool loop { get { return m_ParticleSystem.m_Looping; } set { m_ParticleSystem.m_Looping = value; } }
            public MinMaxCurve startDelay { get { return m_ParticleSystem.m_StartDelay; } set { m_ParticleSystem.m_StartDelay = value; } }
            public MinMaxCurve startLifetime { get { return m_ParticleSystem.m_StartLifetime; } set { m_ParticleSystem.m_StartLifetime = value; } }
            public MinMaxCurve startSpeed { get { return m_ParticleSystem.m_StartSpeed; } set { m_ParticleSystem.m_StartSpeed = value; } }
            public MinMaxCurve startSize { get { return m_ParticleSystem.m_StartSize; } set { m_ParticleSystem.m_StartSize = value; } }
            public MinMaxGradient startColor { get { return m_ParticleSystem.m_StartColor; } set { m_ParticleSystem.m_StartColor = value; } }
            public int maxParticles { get { return m_ParticleSystem.m_MaxParticles; } set { m_ParticleSystem.m_MaxParticles = Math.Max(0, value); } }
            public bool playOnAwake { get { return m_ParticleSystem.m_PlayOnAwake; } set { m_ParticleSystem.m_PlayOnAwake = value; } }
            public float simulationSpeed { get { return m_ParticleSystem.m_SimulationSpeed; } set { m_ParticleSystem.m_SimulationSpeed = value; } }
            public bool useUnscaledTime { get { return m_ParticleSystem.m_UseUnscaledTime; } set { m_ParticleSystem.m_UseUnscaledTime = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return m_ParticleSystem.m_SimulationSpace; } set { m_ParticleSystem.m_SimulationSpace = value; } }
        }

        public struct EmissionModule
        {
            internal ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem ps) { m_ParticleSystem = ps; }

            public bool enabled { get { return m_ParticleSystem.m_EmissionEnabled; } set { m_ParticleSystem.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return m_ParticleSystem.m_RateOverTime; } set { m_ParticleSystem.m_RateOverTime = value; } }
            public int burstCount { get { return m_ParticleSystem.m_Bursts == null ? 0 : m_ParticleSystem.m_Bursts.Length; } }

            public void SetBursts(Burst[] bursts) { m_ParticleSystem.m_Bursts = bursts == null ? new Burst[0] : (Burst[])bursts.Clone(); }

            public int GetBursts(Burst[] bursts)
            {
                Burst[] own = m_ParticleSystem.m_Bursts ?? new Burst[0];
                int n = Math.Min(bursts.Length, own.Length);
                Array.Copy(own, bursts, n);
                return n;
            }
        }

        public struct ShapeModule
        {
            internal ParticleSystem m_ParticleSystem;

            internal ShapeModule(ParticleSystem ps) { m_ParticleSystem = ps; }

            public bool enabled { get { return m_ParticleSystem.m_ShapeEnabled; } set { m_ParticleSystem.m_ShapeEnabled = value; } }
            public ParticleSystemShapeType shapeType { get { return m_ParticleSystem.m_ShapeType; } set { m_ParticleSystem.m_ShapeType = value; } }
            public float radius { get { return m_ParticleSystem.m_Radius; } set { m_ParticleSystem.m_Radius = value; } }
            public float radiusThickness { get { return m_ParticleSystem.m_RadiusThickness; } set { m_ParticleSystem.m_RadiusThickness = value; } }
            public float arc { get { return m_ParticleSystem.m_Arc; } set { m_ParticleSystem.m_Arc = value; } }
            public float angle { get { return m_ParticleSystem.m_Angle; } set { m_ParticleSystem.m_Angle = value; } }
            public float donutRadius { get { return m_ParticleSystem.m_DonutRadius; } set { m_ParticleSystem.m_DonutRadius = value; } }
        }

        // ---- settings (Unity's defaults for a new system) ----

        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Looping = true;
        [SerializeField] private MinMaxCurve m_StartDelay = 0f;
        [SerializeField] private MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] private MinMaxCurve m_StartSpeed = 5f;
        [SerializeField] private MinMaxCurve m_StartSize = 1f;
        [SerializeField] private MinMaxGradient m_StartColor = Color.white;
        [SerializeField] private int m_MaxParticles = 1000;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_SimulationSpeed = 1f;
        [SerializeField] private bool m_UseUnscaledTime;
        [SerializeField] private ParticleSystemSimulationSpace m_SimulationSpace = ParticleSystemSimulationSpace.Local;
        [SerializeField] private bool m_EmissionEnabled = true;
        [SerializeField] private MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] private Burst[] m_Bursts = new Burst[0];
        [SerializeField] private bool m_ShapeEnabled = true;
        [SerializeField] private ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        [SerializeField] private float m_Radius = 1f;
        [SerializeField] private float m_RadiusThickness = 1f;
        [SerializeField] private float m_Arc = 360f;
        [SerializeField] private float m_Angle = 25f;
        [SerializeField] private float m_DonutRadius = 0.2f;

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
        // Set by the game's own Play/Stop/Pause/Clear calls since the last frame tick.
        [NonSerialized] private bool m_TouchedSinceTick;

        public ParticleSystem()
        {
            EngineTicker.Register(this);
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public int particleCount { get { return m_Particles.Count; } }

        public bool isPlaying { get { return m_State == RunState.Playing; } }
        public bool isEmitting { get { return m_State == RunState.Playing && m_Emitting; } }
        public bool isPaused { get { return m_State == RunState.Paused; } }
        public bool isStopped { get { return m_State == RunState.Stopped; } }

        // Playback position within the current cycle, in seconds.
        public float time
        {
            get
            {
                float t = Math.Max(0f, m_PlayTime - m_Delay);
                return m_Looping && m_Duration > 0f ? t % m_Duration : Math.Min(t, m_Duration);
            }
            set { m_PlayTime = m_Delay + Math.Max(0f, value); }
        }

        public float duration { get { return m_Duration; } }

        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_State == RunState.Playing || ps.m_State == RunState.Paused || ps.m_Particles.Count > 0) return true;
            }
            return false;
        }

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

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_TouchedSinceTick = true;
                if (ps.m_State == RunState.Paused) continue;
                ps.m_StateBeforePause = ps.m_State == RunState.Stopped ? RunState.Playing : ps.m_State;
                ps.m_State = RunState.Paused;
            }
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_TouchedSinceTick = true;
                ps.m_Particles.Clear();
                if (ps.m_State == RunState.Stopping) ps.m_State = RunState.Stopped;
            }
        }

        public void Emit(int count)
        {
            EmitParticles(count);
        }

        // Runs the system forward by t seconds at once.
        public void Simulate(float t) { Simulate(t, true, true); }

        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (restart)
                {
                    ps.m_Particles.Clear();
                    ps.m_State = RunState.Stopped;
                    ps.PlaySelf();
                }
                else if (ps.m_State == RunState.Stopped)
                {
                    ps.PlaySelf();
                }
                float left = t;
                while (left > 0f)
                {
                    float step = Math.Min(left, 1f / 60f);
                    ps.Step(step);
                    left -= step;
                }
                ps.m_StateBeforePause = ps.m_State == RunState.Stopped ? RunState.Playing : ps.m_State;
                ps.m_State = RunState.Paused;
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
