/*
 * One pooled audio source used by AudioManager. The nested Pool calls Reinitialize on spawn, which
 * restarts the given clip from time 0, and Despawned on return, which kills any fade tween, stops
 * playback and clears the clip. Between those calls, setters configure the mixer, loop mode,
 * volume, pause behaviour and auto-despawn. The object pauses and resumes itself on game pause
 * signals unless it is told to ignore pause.
 */
using DG.Tweening;
using Game.Managers.GameManager.Signals;
using ModestTree;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace Game.Managers.AudioManager
{
    public class PlayableAudio : MonoBehaviour
    {
        /// <summary>
        /// Read by AudioManager.Tick to decide whether to despawn this source once it stops.
        /// </summary>
        private bool _autoDespawn;
        private AudioSource _audioSource;
        private bool _isIgnorePause;

        [Inject] private SignalBus _signalBus;

        private void Awake()
        {
            _audioSource = GetComponentInChildren<AudioSource>();
            Assert.IsNotNull(_audioSource);
            // Subscribes for the lifetime of the object, not per spawn; the matching unsubscribe
            // is in OnDestroy.
            _signalBus?.Subscribe<GamePauseChangedSignal>(OnGamePauseChanged);
        }

        private void OnGamePauseChanged(GamePauseChangedSignal signal)
        {
            // A signal Flag of true pauses the source and false resumes it.
            if (_isIgnorePause) return;
            if (!signal.Flag)
                _audioSource.UnPause();
            else
                _audioSource.Pause();
        }

        private void Reinitialize(AudioClip audioClip)
        {
            _audioSource.clip = audioClip;
            // A pooled source could still hold an earlier playback position, so it is rewound
            // before starting.
            _audioSource.time = 0;

            _audioSource.Play();
        }

        private void Despawned()
        {
            // Killing tweens keeps a running DOFade from changing this object's volume after it is
            // reused.
            _audioSource.DOKill();
            _audioSource.Stop();
            _audioSource.clip = null;
        }

        public void SetMode(AudioManager.EPlayMode playMode)
        {
            _audioSource.loop = playMode == AudioManager.EPlayMode.Loop;
        }

        public void SetIgnorePause(bool isIgnore)
        {
            _isIgnorePause = isIgnore;
        }

        public bool IsPlaying()
        {
            return _audioSource.isPlaying;
        }

        /// <summary>
        /// Sets volume to from at once, then DOTween fades it to to over time seconds, first
        /// waiting delay seconds when delay is positive. For example, FadeFromTo(0, 1, 2, 0.5f)
        /// stays silent for 0.5 s and reaches full volume at 2.5 s.
        /// </summary>
        public void FadeFromTo(float from, float to, float time, float delay = 0f)
        {
            _audioSource.volume = from;
            if (delay > 0f)
                _audioSource.DOFade(to, time).SetDelay(delay);
            else
                _audioSource.DOFade(to, time);
        }

        private void OnDestroy()
        {
            _signalBus?.Unsubscribe<GamePauseChangedSignal>(OnGamePauseChanged);
        }

        public void SetMixer(AudioMixerGroup soundMixer)
        {
            _audioSource.outputAudioMixerGroup = soundMixer;
        }

        public void SetVolume(float volume)
        {
            _audioSource.volume = volume;
        }

        public void SetAutoDespawn(bool autoDespawn)
        {
            _autoDespawn = autoDespawn;
        }

        public bool GetAutoDespawn()
        {
            return _autoDespawn;
        }

        /// <summary>
        /// Jumps to a random point in the first half of the clip, e.g. 0 to 5 s for a 10 s clip,
        /// and does nothing when no clip is set.
        /// </summary>
        public void SetRandomPosition()
        {
            if (_audioSource.clip != null)
                _audioSource.time = Random.Range(0.0f, _audioSource.clip.length / 2);
        }

        public class Pool : MonoMemoryPool<AudioClip, PlayableAudio>
        {
            protected override void Reinitialize(AudioClip p1, PlayableAudio item)
            {
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }

            protected override void OnDespawned(PlayableAudio item)
            {
                base.OnDespawned(item);
                item.Despawned();
            }
        }
    }
}
