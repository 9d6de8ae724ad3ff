/*
 * Spawns pooled PlayableAudio objects for clips, routes each to the sound or music mixer group,
 * and despawns them later from Tick. A playable is despawned either when its per-play timeout runs
 * out, counted only while the game is not paused, or when it has stopped playing and has
 * auto-despawn set. The manager also listens for audio settings updates and writes the resulting
 * decibel levels to the two mixers' exposed volume parameters, applying the stored settings once
 * at Initialize. Zenject drives Initialize, Tick and Dispose through the interfaces it implements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.GameManager;
using Game.Systems.AudioSettings;
using Game.Systems.AudioSettings.Signals;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace Game.Managers.AudioManager
{
    public class AudioManager : ITickable, IInitializable, IDisposable
    {
        private readonly Game.Systems.AudioSettings.AudioSettings _audioSettings;
        /// <summary>
        /// Playables with no timeout; Tick despawns one of these after it stops playing, but only
        /// if its auto-despawn flag is set.
        /// </summary>
        private readonly List<PlayableAudio> _currentPlayables = new List<PlayableAudio>();
        /// <summary>
        /// Playables started with a positive timeout, each paired with its remaining seconds; these
        /// are not checked for auto-despawn.
        /// </summary>
        private readonly List<KeyValuePair> _currentTimeouts = new List<KeyValuePair>();
        private readonly GamePauseManager _gamePauseManager;
        private readonly AudioMixerGroup _musicMixer;
        private readonly PlayableAudio.Pool _playablePool;
        private readonly SignalBus _signalBus;
        private readonly AudioMixerGroup _soundMixer;


        public AudioManager(PlayableAudio.Pool playablePool, SignalBus signalBus,
            [Inject(Id = "SoundMixer")] AudioMixerGroup soundMixer, [Inject(Id = "MusicMixer")] AudioMixerGroup musicMixer,
            GamePauseManager gamePauseManager, Game.Systems.AudioSettings.AudioSettings audioSettings)
        {
            _gamePauseManager = gamePauseManager;
            _audioSettings = audioSettings;

            _playablePool = playablePool;
            _signalBus = signalBus;
            _soundMixer = soundMixer;
            _musicMixer = musicMixer;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<AudioSettingsUpdatedSignal>(OnAudioSettingsUpdated);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<AudioSettingsUpdatedSignal>(OnAudioSettingsUpdated);
            // Applies the current stored settings right away, so the mixers are correct before any
            // update signal is fired.
            OnAudioSettingsUpdated(new AudioSettingsUpdatedSignal
            {
                MusicFlag = _audioSettings.MusicEnabled, SoundFlag = _audioSettings.SoundEnabled,
                MusicVolume = _audioSettings.MusicVolume, SoundVolume = _audioSettings.SoundVolume
            });
        }

        public void Tick()
        {
            // Timeouts do not count down while the game is paused.
            if (!_gamePauseManager.IsPaused())
            {
                foreach (var item in _currentTimeouts)
                {
                    // KeyValuePair is a class, so decrementing Value here changes the stored entry
                    // even inside foreach.
                    item.Value -= Time.deltaTime;
                    if (item.Value < 0.0f)
                    {
                        // Removing from the list invalidates the enumerator, so the loop breaks
                        // right after. At most one timed playable is despawned per frame, and any
                        // others that have expired go on later frames.
                        _playablePool.Despawn(item.Key);
                        _currentTimeouts.Remove(item);
                        break;
                    }
                }
            }

            // Runs whether or not the game is paused. It returns after one removal for the same
            // enumerator reason, so only one finished playable is despawned per frame.
            foreach (var playableAudio in _currentPlayables)
                if (!playableAudio.IsPlaying() && playableAudio.GetAutoDespawn())
                {
                    _playablePool.Despawn(playableAudio);
                    _currentPlayables.Remove(playableAudio);
                    return;
                }
        }

        /// <summary>
        /// Returns null for a null clip; otherwise returns a playable already playing from the
        /// start. With a timeout above zero, e.g. 2f, the playable is despawned about 2 unpaused
        /// seconds later regardless of autoDespawn. Otherwise it is despawned once it stops playing
        /// if autoDespawn is true, and a caller passing false must hand it back through Stop.
        /// </summary>
        public PlayableAudio Play(AudioClip audioClip, EPlayMode playMode = EPlayMode.Single, float timeout = -1f,
            bool isIgnorePause = false, EMixer mixer = EMixer.Sound, bool autoDespawn = true)
        {
            if (audioClip == null) return null;

            var playable = _playablePool.Spawn(audioClip);

            playable.SetMixer(mixer == EMixer.Sound ? _soundMixer : _musicMixer);
            playable.SetAutoDespawn(autoDespawn);
            playable.SetMode(playMode);
            playable.SetIgnorePause(isIgnorePause);
            // Pooled objects may keep a volume left over from an earlier FadeFromTo, so volume is
            // reset to full on every play.
            playable.SetVolume(1);
            if (timeout > 0.0f)
                _currentTimeouts.Add(new KeyValuePair(playable, timeout));
            else
                _currentPlayables.Add(playable);

            return playable;
        }

        /// <summary>
        /// Only despawns playables this manager still tracks, so a second Stop on the same object,
        /// or a Stop after Tick has already removed it, does nothing.
        /// </summary>
        public void Stop(PlayableAudio playable)
        {
            if (_currentPlayables.Contains(playable) || _currentTimeouts.Any(x => x.Key == playable))
            {
                _playablePool.Despawn(playable);
                _currentPlayables.Remove(playable);
                _currentTimeouts.RemoveAll(x => x.Key == playable);
            }
        }

        private void OnAudioSettingsUpdated(AudioSettingsUpdatedSignal signal)
        {
            // A disabled channel gets -80 dB, the same value as the bottom of PreprocessVolume's
            // range.
            _soundMixer.audioMixer.SetFloat("SoundVolume", signal.SoundFlag ? PreprocessVolume(signal.SoundVolume / 100) : -80);
            _musicMixer.audioMixer.SetFloat("MusicVolume", signal.MusicFlag ? PreprocessVolume(signal.MusicVolume / 100) : -80);
        }

        /// <summary>
        /// Maps a 0..1 level to decibels in two linear pieces: 0..0.2 maps to -80..-40 dB and
        /// 0.2..1 maps to -40..0 dB, and both meet at -40 dB for 0.2. Example: 0.6 gives -40 +
        /// 0.4*40/0.8 = -20 dB, and 0.1 gives -80 + 0.1*40/0.2 = -60 dB. Inputs outside 0..1 are
        /// extrapolated, not clamped.
        /// </summary>
        public float PreprocessVolume(float volume)
        {
            if (volume > 0.2f)
                return Remap(volume, 0.2f, 1.0f, -40, 0);
            return Remap(volume, 0, 0.2f, -80, -40);
        }

        /// <summary>
        /// Linear map of value from the range low1..high1 onto low2..high2; high1 must differ from
        /// low1.
        /// </summary>
        private float Remap(float value, float low1, float high1, float low2, float high2)
        {
            return low2 + (value - low1) * (high2 - low2) / (high1 - low1);
        }

        public enum EPlayMode
        {
            Single,
            Loop
        }

        public enum EMixer
        {
            Sound,
            Music
        }

        /// <summary>
        /// A mutable class rather than the System struct, so Tick can decrement Value in place.
        /// </summary>
        internal class KeyValuePair
        {
            public PlayableAudio Key;
            public float Value;

            public KeyValuePair(PlayableAudio key, float value)
            {
                Value = value;
                Key = key;
            }
        }
    }
}
