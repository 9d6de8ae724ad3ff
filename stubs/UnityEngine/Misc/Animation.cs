// Stand-in for UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController, AnimationClip and legacy Animation/AnimationState (Unity engine): states and clips as named lengths on the simulated clock, parameters stored, nothing drawn.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum WrapMode
    {
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        UnscaledTime = 2,
    }

    public class AnimationClip : Object
    {
        /// <summary>
        /// A clip's length here is only this stored number, 1 second unless the asset sets it,
        /// whereas Unity derives a clip's length from its animation data.
        /// </summary>
        [SerializeField] internal float m_Length = 1f;
        [SerializeField] private WrapMode m_WrapMode = WrapMode.Default;

        public float length { get { return m_Length; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
    }

    /// <summary>
    /// An animator controller reduced to what a player without graphics can run: named states with a
    /// length (seconds), a loop flag and the state that follows when a non-looping state ends.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        [Serializable]
        public class State
        {
            public string name;
            public float length = 1f;
            public bool loop;
            public float speed = 1f;
            public string tag;
            // The state entered when this one ends (non-looping only); empty = stay at the end.
            public string next;
        }

        [SerializeField] private State[] m_States = new State[0];
        // Entered on start; empty = the first state.
        [SerializeField] private string m_DefaultState;

        internal State[] States { get { return m_States ?? new State[0]; } }

        internal State DefaultState
        {
            get
            {
                State[] states = States;
                if (!string.IsNullOrEmpty(m_DefaultState))
                {
                    foreach (State s in states)
                    {
                        if (s != null && s.name == m_DefaultState) return s;
                    }
                }
                return states.Length > 0 ? states[0] : null;
            }
        }

        internal State FindByHash(int hash)
        {
            foreach (State s in States)
            {
                if (s == null) continue;
                if (Animator.StringToHash(s.name) == hash || Animator.StringToHash(Animator.LayerPrefix + s.name) == hash) return s;
            }
            return null;
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_Name;
        internal int m_Tag;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal float m_Speed;
        internal float m_SpeedMultiplier;
        internal bool m_Loop;

        public int fullPathHash { get { return m_FullPath; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
    }

    public class Animator : Behaviour, IEngineTicked
    {
        internal const string LayerPrefix = "Base Layer.";

        private sealed class LayerState
        {
            public RuntimeAnimatorController.State State;
            // Seconds of state time played (already multiplied by the speeds).
            public float Elapsed;
        }

        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private float m_Speed = 1f;
        [SerializeField] private AnimatorUpdateMode m_UpdateMode = AnimatorUpdateMode.Normal;
        [SerializeField] private bool m_KeepAnimatorControllerStateOnDisable;

        [NonSerialized] private Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();
        [NonSerialized] private Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        [NonSerialized] private Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        [NonSerialized] private Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        [NonSerialized] private HashSet<int> m_Triggers = new HashSet<int>();
        [NonSerialized] private bool m_Initialized;
        [NonSerialized] private bool m_WasActive;
        [NonSerialized] private bool m_Observed;

        public Animator()
        {
            EngineTicker.Register(this);
        }

        // CRC-32 of the UTF-8 name: stable, so hashes stored by the game match the states'.
        public static int StringToHash(string name)
        {
            if (name == null) name = string.Empty;
            byte[] bytes = Encoding.UTF8.GetBytes(name);
            return (int)(PngCodec.Crc32(bytes, 0, bytes.Length, 0xFFFFFFFFu) ^ 0xFFFFFFFFu);
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                m_Layers.Clear();
                m_Initialized = false;
            }
        }

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        // ---- parameters ----

        public void SetFloat(int id, float value) { m_Floats[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }

        /// <summary>
        /// Bools, like the other parameters, are only kept in a table, and nothing here reads them
        /// to pick a state, whereas Unity's transitions test parameters to change state.
        /// </summary>
        public void SetBool(int id, bool value) { m_Bools[id] = value; }

        // A trigger stays set (there is no transition graph to consume it).
        public void SetTrigger(int id) { m_Triggers.Add(id); }

        // ---- states ----

        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity, stateName); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Play(stateNameHash, layer, normalizedTime, null); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureInitialized();
            LayerState l;
            if (!m_Layers.TryGetValue(Math.Max(0, layerIndex), out l) || l.State == null) return new AnimatorStateInfo();
            RuntimeAnimatorController.State s = l.State;
            float length = s.length > 0f ? s.length : 0f;
            return new AnimatorStateInfo
            {
                m_FullPath = StringToHash(LayerPrefix + s.name),
                m_Name = StringToHash(s.name),
                m_Tag = StringToHash(s.tag ?? string.Empty),
                m_Length = length,
                m_NormalizedTime = length > 0f ? l.Elapsed / length : 0f,
                m_Speed = s.speed,
                m_SpeedMultiplier = 1f,
                m_Loop = s.loop,
            };
        }

        private void Play(int hash, int layer, float normalizedTime, string name)
        {
            EnsureInitialized();
            // Any negative layer is treated as layer 0, whereas in Unity a layer of -1 plays the
            // first layer that holds the named state.
            int index = Math.Max(0, layer);
            RuntimeAnimatorController.State state = m_Controller ? m_Controller.FindByHash(hash) : null;
            if (state == null)
            {
                // A controller without a state list (a placeholder) accepts any named state; otherwise
                // Unity warns and stays where it is.
                bool placeholder = !m_Controller || m_Controller.States.Length == 0;
                if (!placeholder || name == null)
                {
                    LayerState cur;
                    if (name == null && m_Layers.TryGetValue(index, out cur) && cur.State != null &&
                        (StringToHash(cur.State.name) == hash || StringToHash(LayerPrefix + cur.State.name) == hash))
                    {
                        state = cur.State;
                    }
                    else
                    {
                        Debug.LogWarning("Animator.GotoState: State could not be found");
                        return;
                    }
                }
                else
                {
                    state = new RuntimeAnimatorController.State { name = name };
                }
            }
            LayerState l;
            if (!m_Layers.TryGetValue(index, out l))
            {
                l = new LayerState();
                m_Layers[index] = l;
            }
            if (float.IsNegativeInfinity(normalizedTime))
            {
                // Restarts unless that state is already playing.
                if (l.State == null || l.State.name != state.name) l.Elapsed = 0f;
            }
            else
            {
                l.Elapsed = normalizedTime * Math.Max(0f, state.length);
            }
            l.State = state;
        }

        private void EnsureInitialized()
        {
            if (m_Initialized) return;
            m_Initialized = true;
            if (!m_Controller) return;
            RuntimeAnimatorController.State def = m_Controller.DefaultState;
            if (def != null && !m_Layers.ContainsKey(0)) m_Layers[0] = new LayerState { State = def };
        }

        private void Advance(float dt)
        {
            foreach (LayerState l in m_Layers.Values)
            {
                if (l.State == null) continue;
                l.Elapsed += dt * m_Speed * l.State.speed;
                // A finished non-looping state switches straight to its next state, carrying the
                // extra time, with no blend: a 1-second state at Elapsed 1.3 enters the next state
                // at 0.3. Unity instead runs the controller's own transitions over their
                // durations. At most 16 switches happen per tick.
                for (int guard = 0; guard < 16; guard++)
                {
                    RuntimeAnimatorController.State s = l.State;
                    if (s.loop || string.IsNullOrEmpty(s.next) || s.length <= 0f || l.Elapsed < s.length || !m_Controller) break;
                    RuntimeAnimatorController.State next = m_Controller.FindByHash(StringToHash(s.next));
                    if (next == null) break;
                    l.Elapsed -= s.length;
                    l.State = next;
                }
            }
        }

        void IEngineTicked.EngineTick()
        {
            bool active = isActiveAndEnabled;
            if (active && !m_WasActive)
            {
                // Re-enabled after being off: back to the default state with default parameters.
                if (m_Observed && m_Initialized && !m_KeepAnimatorControllerStateOnDisable)
                {
                    m_Layers.Clear();
                    m_Floats.Clear();
                    m_Ints.Clear();
                    m_Bools.Clear();
                    m_Triggers.Clear();
                    m_Initialized = false;
                }
                EnsureInitialized();
            }
            m_WasActive = active;
            m_Observed = true;
            if (!active) return;
            Advance(m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }
    }

    // Legacy animation: named clips played by time.
    public sealed class AnimationState
    {
        internal AnimationClip m_Clip;
        internal bool m_Playing;

        public string name { get; set; }
        public float length { get { return m_Clip ? m_Clip.length : 0f; } }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class Animation : Behaviour, IEngineTicked, System.Collections.IEnumerable
    {
        [SerializeField] private AnimationClip m_Clip;
        [SerializeField] private AnimationClip[] m_Clips = new AnimationClip[0];
        [SerializeField] private bool m_PlayAutomatically = true;
        [SerializeField] private WrapMode m_WrapMode = WrapMode.Default;

        [NonSerialized] private Dictionary<string, AnimationState> m_States;
        [NonSerialized] private bool m_WasActive;

        public Animation()
        {
            EngineTicker.Register(this);
        }

        private Dictionary<string, AnimationState> States
        {
            get
            {
                if (m_States != null) return m_States;
                m_States = new Dictionary<string, AnimationState>();
                var clips = new List<AnimationClip>();
                if (m_Clips != null) clips.AddRange(m_Clips);
                if (m_Clip) clips.Add(m_Clip);
                foreach (AnimationClip c in clips)
                {
                    if (!c || m_States.ContainsKey(c.name)) continue;
                    m_States[c.name] = new AnimationState { name = c.name, m_Clip = c, wrapMode = c.wrapMode };
                }
                return m_States;
            }
        }

        // The state of the named clip, or null if the component has no such clip.
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                return name != null && States.TryGetValue(name, out s) ? s : null;
            }
        }

        public System.Collections.IEnumerator GetEnumerator() { return States.Values.GetEnumerator(); }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States.Values)
                {
                    if (s.m_Playing) return true;
                }
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.m_Playing;
        }

        public bool Play()
        {
            return m_Clip ? Play(m_Clip.name) : false;
        }

        // Plays the named clip from its state's current time, stopping the others.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            if (!isActiveAndEnabled) return false;
            foreach (AnimationState s in States.Values)
            {
                if (!ReferenceEquals(s, state) && s.m_Playing)
                {
                    s.m_Playing = false;
                    s.time = 0f;
                }
            }
            state.m_Playing = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in States.Values)
            {
                s.m_Playing = false;
                s.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s == null) return;
            s.m_Playing = false;
            s.time = 0f;
        }

        void IEngineTicked.EngineTick()
        {
            bool active = isActiveAndEnabled;
            if (active != m_WasActive)
            {
                m_WasActive = active;
                if (active)
                {
                    if (m_PlayAutomatically && m_Clip && !isPlaying) Play();
                }
                else
                {
                    Stop();
                }
            }
            if (!active) return;
            float dt = Time.deltaTime;
            foreach (AnimationState s in States.Values)
            {
                if (!s.m_Playing) continue;
                s.time += dt * s.speed;
                float length = s.length;
                WrapMode mode = s.wrapMode == WrapMode.Default ? m_WrapMode : s.wrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
                {
                    if (length > 0f)
                    {
                        s.time %= length;
                        if (s.time < 0f) s.time += length;
                    }
                }
                else if (mode == WrapMode.ClampForever)
                {
                    s.time = Mathf.Clamp(s.time, 0f, length);
                }
                else if (s.time >= length || s.time < 0f)
                {
                    s.m_Playing = false;
                    s.time = 0f;
                }
            }
        }
    }
}
