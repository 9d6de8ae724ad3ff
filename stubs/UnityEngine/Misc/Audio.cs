// Stand-in for UnityEngine.AudioSource, AudioClip, AudioListener and UnityEngine.Audio mixers (Unity engine): silent playback whose position runs on the simulated clock, mixer values stored.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // Seconds. A blank placeholder (missing art) is a silent clip of this length.
        [SerializeField] private float m_Length = 1f;

        private AudioClip() { }

        /// <summary>
        /// Only the length is kept, as lengthSamples / frequency (44100 samples at 22050 Hz gives 2
        /// s). Channels are only checked, stream is ignored, and the clip holds no sample data,
        /// unlike Unity's clip, which stores samples, channels and frequency.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0) throw new ArgumentException("Number of channels must be greater than zero.");
            if (frequency <= 0) throw new ArgumentException("Frequency must be greater than zero.");
            var clip = new AudioClip();
            clip.name = name;
            clip.m_Length = (float)lengthSamples / frequency;
            return clip;
        }

        public float length { get { return m_Length; } }
    }

    public sealed class AudioListener : Behaviour
    {
        private static bool s_Pause;

        static AudioListener()
        {
            EngineLoop.Resetting += () =>
            {
                s_Pause = false;
            };
        }

        // While true, sources that do not ignore listener pause keep their position.
        public static bool pause { get { return s_Pause; } set { s_Pause = value; } }
    }

    public sealed class AudioSource : Behaviour, IEngineTicked
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_IgnoreListenerPause;

        [NonSerialized] private bool m_Playing;
        [NonSerialized] private bool m_Paused;
        [NonSerialized] private float m_Time;
        [NonSerialized] private bool m_WasActive;
        [NonSerialized] private bool m_TouchedSinceTick;
        [NonSerialized] private List<float> m_OneShotsLeft = new List<float>();

        public AudioSource()
        {
            EngineTicker.Register(this);
        }

        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (ReferenceEquals(m_Clip, value)) return;
                m_Clip = value;
                // A new clip stops what was playing.
                m_Playing = false;
                m_Paused = false;
                m_Time = 0f;
            }
        }

        public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        // True from Play until the clip has run its length of simulated (unscaled) time, unless looping.
        public bool isPlaying
        {
            get { return (m_Playing && !m_Paused) || m_OneShotsLeft.Count > 0; }
        }

        // Playback position in seconds.
        public float time
        {
            get { return m_Time; }
            set
            {
                float length = m_Clip ? m_Clip.length : 0f;
                m_Time = Mathf.Clamp(value, 0f, length);
            }
        }

        public void Play()
        {
            m_TouchedSinceTick = true;
            if (!m_Clip)
            {
                return;
            }
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            // Restarts a playing or paused clip; a stopped one starts where `time` was set.
            if (m_Playing) m_Time = 0f;
            m_Playing = true;
            m_Paused = false;
            if (m_Clip.length <= 0f && !m_Loop) m_Playing = false;
        }

        public void Stop()
        {
            m_TouchedSinceTick = true;
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
            m_OneShotsLeft.Clear();
        }

        public void Pause()
        {
            m_TouchedSinceTick = true;
            if (m_Playing) m_Paused = true;
        }

        public void UnPause()
        {
            m_TouchedSinceTick = true;
            m_Paused = false;
        }

        void IEngineTicked.EngineTick()
        {
            bool active = isActiveAndEnabled;
            if (active != m_WasActive)
            {
                m_WasActive = active;
                if (active)
                {
                    // Play on awake, unless the game already played or stopped it after switching it on.
                    if (m_PlayOnAwake && m_Clip && !m_Playing && !m_TouchedSinceTick) Play();
                }
                else
                {
                    m_Playing = false;
                    m_Paused = false;
                    m_Time = 0f;
                    m_OneShotsLeft.Clear();
                }
            }
            m_TouchedSinceTick = false;
            if (!active) return;
            if (AudioListener.pause && !m_IgnoreListenerPause) return;
            // A negative pitch moves the position forward here just as a positive one does,
            // whereas Unity plays the clip backwards.
            float dt = Time.unscaledDeltaTime * Math.Abs(m_Pitch);
            for (int i = m_OneShotsLeft.Count - 1; i >= 0; i--)
            {
                m_OneShotsLeft[i] -= Time.unscaledDeltaTime * Math.Abs(m_Pitch);
                if (m_OneShotsLeft[i] <= 1e-6f) m_OneShotsLeft.RemoveAt(i);
            }
            if (!m_Playing || m_Paused || !m_Clip) return;
            float length = m_Clip.length;
            m_Time += dt;
            if (m_Time + 1e-6f >= length)
            {
                if (m_Loop && length > 0f)
                {
                    m_Time %= length;
                }
                else
                {
                    m_Playing = false;
                    m_Time = 0f;
                }
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        // Exposed parameter names; null = unknown (a placeholder mixer), every name is accepted.
        [SerializeField] private string[] m_ExposedParameters;
        [NonSerialized] private Dictionary<string, float> m_Values = new Dictionary<string, float>();

        private bool IsExposed(string name)
        {
            return m_ExposedParameters == null || Array.IndexOf(m_ExposedParameters, name) >= 0;
        }

        public bool SetFloat(string name, float value)
        {
            if (name == null || !IsExposed(name)) return false;
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            if (name == null || !IsExposed(name)) return false;
            // An exposed parameter that was never set reads 0 and returns true, because this stub
            // stores only values given to SetFloat; Unity returns the mixer's current value
            // instead.
            m_Values.TryGetValue(name, out value);
            return true;
        }
    }

    public class AudioMixerGroup : Object
    {
        [SerializeField] private AudioMixer m_AudioMixer;

        // A group always belongs to a mixer; a blank group gets a placeholder mixer of its own.
        public AudioMixer audioMixer
        {
            get
            {
                if (ReferenceEquals(m_AudioMixer, null))
                {
                    m_AudioMixer = new AudioMixer();
                    m_AudioMixer.name = name;
                }
                return m_AudioMixer;
            }
        }
    }
}
