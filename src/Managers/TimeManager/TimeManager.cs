/*
 * Runs the level countdown and turns its thresholds into star signals. When level settings arrive,
 * by signal or at once if they are already initialized, OnLevelSettingsInitialized loads the full,
 * gold and silver times, scales them for Challenge difficulty and clears the fail flags. Tick then
 * counts _time and _playTime down during unpaused Gameplay and fires a one-shot signal as each
 * threshold is crossed. IncreaseTime adds time back and fires the matching restore signal,
 * clearing the flag so that threshold can trip again. On Victory or GameOver the remaining time
 * and star state go to analytics, and getters expose the same values as seconds, star counts and
 * bar fractions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Managers.AudioManager;
using Game.Managers.AudioManager.Interface;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TimeManager.Settings;
using Game.Managers.TimeManager.Signals;
using Game.Systems.AnalyticsSystem;
using ModestTree;
using UnityEngine;
using Zenject;

namespace Game.Managers.TimeManager
{
    public class TimeManager : ITickable, IInitializable, IDisposable
    {
        /// <summary>
        /// The rest-time analytics getters return this instead of a real figure when the current
        /// level is below 3.
        /// </summary>
        private const int StaticTimeMaxValue = 9999;
        private readonly AnalyticsGlobalContext _analyticsGlobalContext;
        private readonly AnalyticsLevelContext _analyticsLevelContext;
        private readonly IGameAnalyticsGroup _analyticsSystems;
        private readonly AudioManager.AudioManager _audioManager;
        /// <summary>
        /// Default only; the constructor replaces it with the difficulty stored in the active save.
        /// </summary>
        private readonly EGameDifficulty _currentDifficulty = EGameDifficulty.Hard;
        private readonly GameManager.GameManager _gameManager;
        private readonly GamePauseManager _gamePauseManager;
        private readonly float _goldStarRelativePosition = 0.4f;
        /// <summary>
        /// Lower bound of the countdown, taken from the restore settings: Tick stops counting once
        /// _time is no longer above it, and falling below it fires the timeout.
        /// </summary>
        private readonly float _hiddenTime;
        private readonly List<string> _itemsUsed;
        private readonly LevelSettingsManager.LevelSettingsManager _levelSettingsManager;
        private readonly ResourceManager.ResourceManager _resourceManager;
        private readonly SignalBus _signalBus;
        private readonly TimeRestoreSettings _timeRestoreSettings;
        private int _currentLevel;
        /// <summary>
        /// Each fail flag makes its threshold signal fire once; IncreaseTime clears a flag when
        /// time climbs back above that threshold, which re-arms it.
        /// </summary>
        private bool _failBronzeTime;
        private bool _failGoldTime;
        private bool _failThirtySecondTime;
        private float _fullTime;
        private float _goldTime;
        private PlayableAudio _playableAudio;
        /// <summary>
        /// Counts down alongside _time in Tick but is never raised by IncreaseTime, so it keeps
        /// falling with elapsed play while _time can be topped up.
        /// </summary>
        private float _playTime;
        private float _silverTime;
        private AudioClip _silverTimeoutAudio;

        /// <summary>
        /// Remaining time in seconds; it is reset to _fullTime for each level.
        /// </summary>
        private float _time;
        private AudioClip _timeoutAudio;

        public TimeManager(SignalBus signalBus, TimeRestoreSettings timeRestoreSettings, GameManager.GameManager gameManager,
            AnalyticsGlobalContext analyticsGlobalContext, GamePauseManager gamePauseManager,
            LevelSettingsManager.LevelSettingsManager levelSettingsManager, AudioManager.AudioManager audioManager,
            IAudioLoader audioLoader, IGameAnalyticsGroup analyticsSystems, ResourceManager.ResourceManager resourceManager,
            AnalyticsLevelContext analyticsLevelContext, ISaveManager saveManager)
        {
            _analyticsLevelContext = analyticsLevelContext;
            _analyticsGlobalContext = analyticsGlobalContext;
            _analyticsSystems = analyticsSystems;
            _resourceManager = resourceManager;
            _audioManager = audioManager;
            _signalBus = signalBus;
            _timeRestoreSettings = timeRestoreSettings;
            _gamePauseManager = gamePauseManager;
            _levelSettingsManager = levelSettingsManager;
            _gameManager = gameManager;
            _hiddenTime = timeRestoreSettings.HiddenTime;
            _itemsUsed = new List<string>();
            // The clips load asynchronously, so these fields stay null until the callbacks run.
            audioLoader.LoadAudioClipAsync("Other/red_time", x => { _silverTimeoutAudio = x; });
            audioLoader.LoadAudioClipAsync("Other/end_time", x => { _timeoutAudio = x; });
            _currentDifficulty = saveManager.GetActiveStorage().GetGameDifficulty();
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);

            // Stops a clip that is still playing so it does not outlive the manager.
            if (_playableAudio != null && _playableAudio.IsPlaying())
                _audioManager.Stop(_playableAudio);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            // Covers settings that were initialized before this manager subscribed, whose signal
            // would otherwise be missed.
            if (_levelSettingsManager.IsInitialized())
                OnLevelSettingsInitialized();
        }

        public void Tick()
        {
            // Relax difficulty has no countdown: time, flags and signals never change here.
            if (_currentDifficulty == EGameDifficulty.Relax)
                return;

            // Counting happens only in unpaused Gameplay and only while time is above _hiddenTime,
            // so after the timeout frame Tick does nothing until time is added.
            if (_time > _hiddenTime && !_gamePauseManager.IsPaused() &&
                _gameManager.GetCurrentState() == GameState.Gameplay)
            {
                // The silver and gold checks use the value from before this frame's decrement, so
                // their signal fires on the frame after time drops below the threshold; e.g.
                // silver 30, time 30.01 and delta 0.02 do not fire, and the signal fires on the
                // next frame from 29.99.
                var predicateTime = _time;

                _time -= Time.deltaTime;
                _playTime -= Time.deltaTime;

                if (predicateTime < _silverTime && !_failThirtySecondTime)
                {
                    _signalBus.Fire(new ThirtySecondTimeoutSignal());
                    _failThirtySecondTime = true;
                }
                
                if (predicateTime < _goldTime && !_failGoldTime)
                {
                    _signalBus.Fire(new GoldTimeoutSignal());
                    _failGoldTime = true;
                }

                // Unlike the star checks, the timeout uses the value after the decrement, so it
                // fires in the same frame that crosses _hiddenTime, which is also the last frame
                // the outer condition lets through.
                if (_time < _hiddenTime && !_failBronzeTime)
                {
                    _signalBus.Fire(new TimeoutSignal());
                    _audioManager.Stop(_playableAudio);
                    _playableAudio = null;
                    _audioManager.Play(_timeoutAudio, AudioManager.AudioManager.EPlayMode.Single, -1f, false,
                        AudioManager.AudioManager.EMixer.Sound, true);
                    _failBronzeTime = true;
                }
            }
        }

        private void OnLevelSettingsInitialized()
        {
            var settings = _levelSettingsManager.GetLevelSettings();

            _fullTime = settings.FullTime;
            _goldTime = settings.GoldTime;
            _silverTime = settings.SilverTime;

            // Challenge stretches all three times by 15% and keeps their ratios; e.g. full 100 and
            // gold 40 become 115 and 46.
            if (_currentDifficulty.Equals(EGameDifficulty.Challenge))
            {
                _fullTime *= 1.15f;
                _goldTime *= 1.15f;
                _silverTime *= 1.15f;
            }
            _time = _fullTime;
            _playTime = _fullTime;
            _failThirtySecondTime = false;
            _failGoldTime = false;
            _failBronzeTime = false;
            _currentLevel = settings.Level;

            // Requires the gold threshold to lie before the end of the countdown; otherwise
            // GetGoldRelativePosition would be zero or negative.
            Assert.That(_goldTime < _fullTime, $"Wrong time settings for level {settings.Level}");

            _signalBus.Fire(new TimeManagerInitializedSignal());
        }

        public void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // On victory, any tracked audio is stopped first. For a replayed earlier level,
            // analytics then get whether the gold star was kept; for the current level they get
            // the star count. Both include the rest times.
            if (signal.NewGameState == GameState.Victory)
            {
                _audioManager.Stop(_playableAudio);
                _playableAudio = null;

                if (_analyticsLevelContext.IsPreviousLevelPlaying())
                {
                    _analyticsSystems.PreviousLevelWon(_analyticsGlobalContext.GetCurrentLevel(), IsStar(),
                        GetRestTime(), GetRestTimeWithResources(), GetRestTimeToStar());
                }
                else
                {
                    _analyticsSystems.LevelWon(_analyticsGlobalContext.GetCurrentLevel(), (int) GetStars(),
                        GetRestTime(), GetRestTimeWithResources(), GetRestTimeToStar());
                }
            }
            else if (signal.NewGameState == GameState.GameOver)
            {
                // A loss reports only the level and the spent progress, with the same split
                // between a replayed level and the current one as on victory.
                if (_analyticsLevelContext.IsPreviousLevelPlaying())
                {
                    _analyticsSystems.PreviousLevelLosed(_analyticsGlobalContext.GetCurrentLevel(),
                        _analyticsLevelContext.GetCurrentSpentProgress());
                }
                else
                {
                    _analyticsSystems.LevelLosed(_analyticsGlobalContext.GetCurrentLevel(),
                        _analyticsLevelContext.GetCurrentSpentProgress());
                }
            }
        }

        /// <summary>
        /// Seconds left before the gold threshold; the result is negative once time is below it,
        /// e.g. time 35 and gold 40 give -5.
        /// </summary>
        private int GetRestTimeToStar()
        {
            if (_currentLevel < 3)
                return StaticTimeMaxValue;

            return Mathf.RoundToInt(_time - _goldTime);
        }

        /// <summary>
        /// Estimates the time the player could reach by converting every held resource stack into
        /// its restore time.
        /// </summary>
        private int GetRestTimeWithResources()
        {
            if (_currentLevel < 3)
                return StaticTimeMaxValue;

            var predictedResultTime = 0f;

            foreach (var stack in _resourceManager.GetResources())
                predictedResultTime += GetResourcePriceInTime(stack.Key) * stack.Value;

            // Clamped to the level length; e.g. time 20 plus two stacks worth 5 s each gives 30,
            // and any total above _fullTime is capped.
            return Mathf.RoundToInt(Mathf.Clamp(_time + predictedResultTime, 0f, _fullTime));
        }

        /// <summary>
        /// Returns the time of the first matching pair, or defaultTime when the list is null or has
        /// no entry for the type.
        /// </summary>
        public float GetResourcePriceInTime(EResourceType resourceType)
        {
            var defaultTime = _timeRestoreSettings.defaultTime;

            return _timeRestoreSettings.ResourceTimePairs
                ?.FirstOrDefault(x => x.Type == resourceType)
                ?.Time ?? defaultTime;
        }

        public int GetRestTime()
        {
            return _time < 0 ? 0 : Mathf.RoundToInt(_time);
        }

        public int GetPlayTime()
        {
            return _playTime < 0 ? 0 : Mathf.RoundToInt(_playTime);
        }

        public float GetProgress()
        {
            // Fraction of the countdown already used, floored at 0 for when time exceeds the full
            // time; e.g. full 120 and time 30 give 0.75.
            var progress = 1f - _time / _fullTime;
            return progress < 0f ? 0f : progress;
        }

        public float GetGoldRelativePosition()
        {
            // Position of the gold threshold on a bar filling from 0 to 1, in the same units as
            // GetProgress; e.g. gold 40 of 100 gives 0.6.
            return 1f - _goldTime / _fullTime;
        }

        public float GetSilverRelativePosition()
        {
            return 1f - _silverTime / _fullTime;
        }

        public float GetFullTime()
        {
            return _fullTime;
        }

        /// <summary>
        /// Adds raw seconds and records the use. Each failed threshold that is now exceeded fires
        /// its restore signal and is cleared, so Tick can trip it again.
        /// </summary>
        public void IncreaseTime(float time)
        {
            _itemsUsed.Add("add_time");
            _time += time;

            if (_failGoldTime && _time > _goldTime)
            {
                _signalBus.Fire(new GoldTimeRestoreSignal());
                _failGoldTime = false;
            }

            if (_failThirtySecondTime && _time > _silverTime)
            {
                _signalBus.Fire(new ThirtySecondTimeRestoreSignal());
                _failThirtySecondTime = false;
            }

            if (_failBronzeTime && _time > _hiddenTime)
            {
                _signalBus.Fire(new BronzeTimeRestoreSignal());
                _failBronzeTime = false;
            }
        }

        public void IncreaseTime(EResourceType resourceType)
        {
            // Exists is used only for its side effect: the lambda copies the first matching pair's
            // time into deltaTime and stops. deltaTime stays at defaultTime when nothing matches
            // or the list is null.
            var deltaTime = _timeRestoreSettings.defaultTime;

            _timeRestoreSettings.ResourceTimePairs
                ?.Exists(x =>
                {
                    if (x.Type != resourceType)
                        return false;

                    deltaTime = x.Time;
                    return true;
                });

            _time += deltaTime;

            // Time is capped at the level length; e.g. full 100, time 95 and a 10 s resource leave
            // 100.
            if (_time > _fullTime)
            {
                _time = _fullTime;

                return;
            }

            if (_failGoldTime && _time > _goldTime)
            {
                _signalBus.Fire(new GoldTimeRestoreSignal());
                _failGoldTime = false;
            }

            if (_failThirtySecondTime && _time > _silverTime)
            {
                _signalBus.Fire(new ThirtySecondTimeRestoreSignal());
                _failThirtySecondTime = false;
            }

            if (_failBronzeTime && _time > _hiddenTime)
            {
                _signalBus.Fire(new BronzeTimeRestoreSignal());
                _failBronzeTime = false;
            }
        }

        /// <summary>
        /// Same lookup as the resource overload of IncreaseTime, but the restore is returned as a
        /// fraction of the bar; e.g. 10 s on a 100 s level gives 0.1.
        /// </summary>
        public float GetPredictionRestoreTime(EResourceType resourceType)
        {
            var time = _timeRestoreSettings.defaultTime;

            _timeRestoreSettings.ResourceTimePairs
                ?.Exists(x =>
                {
                    if (x.Type != resourceType) return false;

                    time = x.Time;
                    return true;
                });

            return time / _fullTime;
        }

        public bool IsStar()
        {
            return !_failGoldTime;
        }

        /// <summary>
        /// The silver flag is checked first, so losing it yields one star even when gold was also
        /// lost; with neither flag set the result is three stars.
        /// </summary>
        public EStar GetStars()
        {
            if (_failThirtySecondTime)
                return EStar.OneStar;

            if (_failGoldTime)
                return EStar.TwoStars;

            return EStar.ThreeStars;
        }

        /// <summary>
        /// Sets both counters to one second, so GetRestTime and GetPlayTime report 1, and Tick
        /// keeps counting only if _hiddenTime is below 1.
        /// </summary>
        public void SetTimeToZero()
        {
            _time = 1f;
            _playTime = 1f;
        }
    }
}
