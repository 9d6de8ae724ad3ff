/*
 * Plays background music that follows the game state. OnGameStateChanged maps each
 * GameStateChangedSignal to one of four modes and calls UpdateMusicState. That method stops the
 * current track and asynchronously loads the clip configured for the new mode. When a load
 * finishes, its callback starts the clip on the Music mixer, fades it in and keeps the resulting
 * PlayableAudio in _currentPlayable. Tick watches that playable and reruns UpdateMusicState once
 * it stops, while FadeOut and FadeIn let other code dip the current track. The signal subscription
 * is made in Initialize and removed in Dispose.
 */
using System;
using Game.Managers.AudioManager;
using Game.Managers.AudioManager.Interface;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Game.Managers.MusicManager
{
    public class MusicManager : IInitializable, IDisposable, ITickable
    {
        /// <summary>
        /// Music modes; each one selects which clip in MusicSettings UpdateMusicState loads.
        /// </summary>
        private enum EMode
        {
            Menu,
            Gameplay,
            Comics,
            Victory
        } 
        
        private readonly IAudioLoader _audioLoader;
        private readonly AudioManager.AudioManager _audioManager;
        private readonly MusicManagerInstaller.MusicSettings _musicSettings;
        private readonly SignalBus _signalBus;

        /// <summary>
        /// Set by the last handled state change. It starts as Menu, the enum default, but nothing
        /// plays until a signal arrives because _currentPlayable is still null.
        /// </summary>
        private EMode _currentMode;

        /// <summary>
        /// Assigned only inside load callbacks, so it stays null while a clip is loading or when no
        /// clip is configured; Tick and both fades skip a null value.
        /// </summary>
        private PlayableAudio _currentPlayable;

        /// <summary>
        /// Limits victory music to one run per visit: once this is set, later Victory-mode updates
        /// only stop the current track. It is cleared when the mode returns to Menu.
        /// </summary>
        private bool _victoryAlreadyPlay;

        public MusicManager(IAudioLoader audioLoader, AudioManager.AudioManager audioManager, MusicManagerInstaller.MusicSettings musicSettings, SignalBus signalBus)
        {
            _audioLoader = audioLoader;
            _audioManager = audioManager;
            _musicSettings = musicSettings;
            _signalBus = signalBus;
        }

        public void Dispose()
        {
            _signalBus.TryUnsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }
        
        public void Initialize()
        {
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        /// <summary>
        /// Reruns UpdateMusicState once the tracked track has stopped. In Gameplay mode this picks
        /// a new random track; in Victory mode after the first play it only stops and clears the
        /// playable, after which Tick does nothing.
        /// </summary>
        public void Tick()
        {
            if (_currentPlayable != null)
            {
                if (!_currentPlayable.IsPlaying())
                {
                    UpdateMusicState();
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no playable, including while a load is still pending.
        /// </summary>
        public void FadeOut()
        {
            if (_currentPlayable != null)
            {
                _currentPlayable.FadeFromTo(1f, 0f, .2f, 0f);
            }
        }

        /// <summary>
        /// Counterpart of FadeOut, going from 0 back to 1 after the caller's delay; it is skipped
        /// while _currentPlayable is null.
        /// </summary>
        public void FadeIn(float delay)
        {
            if (_currentPlayable != null)
            {
                _currentPlayable.FadeFromTo(0f, 1f, .2f, delay);
            }
        }

        /// <summary>
        /// The old track is stopped and cleared before any load, so at most one music track is
        /// tracked. If music is disabled or the mode's clip is unset, the result is silence.
        /// </summary>
        private void UpdateMusicState()
        {
            if (_currentPlayable != null)
            {
                _audioManager.Stop(_currentPlayable);
                _currentPlayable = null;
            }

            if (_musicSettings.Enabled)
            {
                switch (_currentMode)
                {
                    case EMode.Menu:
                        if (_musicSettings.MenuMusic != null)
                        {
                            // The null check covers a failed load. Menu and comics tracks start at
                            // a random position rather than at the beginning.
                            _audioLoader.LoadAudioClipAsync(_musicSettings.MenuMusic, (clip) =>
                            {
                                if (clip != null)
                                {
                                    _currentPlayable = _audioManager.Play(clip, AudioManager.AudioManager.EPlayMode.Single, -1f, true, AudioManager.AudioManager.EMixer.Music);
                                    _currentPlayable.FadeFromTo(0,1,.5f, 0);
                                    _currentPlayable.SetRandomPosition();
                                }
                            });
                        }
                        break;
                    case EMode.Gameplay:
                        if (_musicSettings.GameplayMusic != null && _musicSettings.GameplayMusic.Length > 0)
                        {
                            // Random.Range with int arguments excludes the upper bound, so with
                            // three entries the index is 0, 1 or 2.
                            _audioLoader.LoadAudioClipAsync(_musicSettings.GameplayMusic[Random.Range(0, _musicSettings.GameplayMusic.Length)],
                                (clip) =>
                                {
                                    if (clip != null)
                                    {
                                        _currentPlayable = _audioManager.Play(clip,
                                            AudioManager.AudioManager.EPlayMode.Single, -1f, true,
                                            AudioManager.AudioManager.EMixer.Music);
                                        _currentPlayable.FadeFromTo(0, 1, .5f, 0);
                                    }
                                });
                        }
                        break;
                    case EMode.Comics:
                        if (_musicSettings.ComicsMusic != null)
                        {
                            _audioLoader.LoadAudioClipAsync(_musicSettings.ComicsMusic, (clip) =>
                            {
                                if (clip != null)
                                {
                                    _currentPlayable = _audioManager.Play(clip, AudioManager.AudioManager.EPlayMode.Single, -1f, true, AudioManager.AudioManager.EMixer.Music);
                                    // Comics music fades only up to 0.2 instead of 1, which keeps
                                    // it quieter than the other modes.
                                    _currentPlayable.FadeFromTo(0,0.2f,.5f, 0);
                                    _currentPlayable.SetRandomPosition();
                                }
                            });
                        }
                        break;
                    case EMode.Victory:
                        // Skipped once victory music has already played during this visit.
                        if (!_victoryAlreadyPlay && _musicSettings.VictoryMusic != null)
                        {
                            _audioLoader.LoadAudioClipAsync(_musicSettings.VictoryMusic, (clip) =>
                            {
                                if (clip != null)
                                {
                                    _currentPlayable = _audioManager.Play(clip, AudioManager.AudioManager.EPlayMode.Single, -1f, true, AudioManager.AudioManager.EMixer.Music);
                                    _currentPlayable.FadeFromTo(0,1,.5f, 0);
                                }
                            });
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Branch order matters. PreGameplay is checked first. After that, entering Menu or leaving
        /// Victory or Comics switches to menu music even when the new state is Comics or Victory;
        /// for example, going from Comics straight to Victory plays menu music. Any other change
        /// leaves the music as it is.
        /// </summary>
        private void OnGameStateChanged(GameStateChangedSignal obj)
        {
            if (obj.NewGameState == GameState.PreGameplay)
            {
                _currentMode = EMode.Gameplay;
                UpdateMusicState();
            }
            else if (obj.NewGameState == GameState.Menu || obj.OldGameState == GameState.Victory || obj.OldGameState == GameState.Comics)
            {
                _victoryAlreadyPlay = false;
                _currentMode = EMode.Menu;
                UpdateMusicState();
            }
            else if (obj.NewGameState == GameState.Comics)
            {
                _currentMode = EMode.Comics;
                UpdateMusicState();
            }
            else if (obj.NewGameState == GameState.Victory)
            {
                _currentMode = EMode.Victory;
                UpdateMusicState();
                // The flag is set right after the load request rather than in its callback, so it
                // is already true by the time the clip starts.
                _victoryAlreadyPlay = true;
            }
        }
    }
}
