/*
 * Keeps a life counter that refills over time, measured against network time so restoration
 * continues while the app is closed. Three states drive Tick: Full does nothing, NotFull counts
 * CurrentLastTime down and restores one life when it passes zero, and Infinity counts down to the
 * end of unlimited lives. Lives are lost on GameOver. State is written to storage on pause and on
 * Dispose, and rebuilt in LoadLastState on Initialize and on network time reload, which converts
 * elapsed seconds into restored lives. Count changes go out as LifesChangedSignal, with
 * int.MaxValue meaning infinite.
 */
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.LifesManager.Signals;
using Game.Managers.NetworkTimeManager;
using Game.Managers.SaveManager.Interfaces;
using System;
using UnityEngine;
using Zenject;

namespace Game.Managers.LifesManager
{
    public class LifesManager : ITickable, IInitializable, IDisposable
    {
        /// <summary>
        /// Every write through this setter broadcasts the count; code that writes
        /// _currentLifesCount directly sends the signal itself.
        /// </summary>
        public int CurrentLifesCount
        {
            get => _currentLifesCount;
            private set
            {
                _currentLifesCount = value;
                SendCurrentCount();
            }
        }

        /// <summary>
        /// Seconds left on the active timer: until the next life in NotFull, or until infinity ends
        /// in Infinity. It is -1 in Full.
        /// </summary>
        public float CurrentLastTime { get; private set; }

        public bool IsLifes => _currentLifesCount > 0;
        /// <summary>
        /// Infinity also counts as full.
        /// </summary>
        public bool IsFull => _state == EState.Full || _state == EState.Infinity;
        public bool IsInfinity => _state == EState.Infinity;

        /// <summary>
        /// Lives missing up to the cap; for example, a cap of 5 with 2 held gives 3.
        /// </summary>
        public int NotEnoughLife => _managerSettings.MaxLifesCount - _currentLifesCount;

        private readonly Settings _managerSettings;
        
        private readonly ISaveManager _saveManager;
        private readonly GameManager.GameManager _gameManager;
        private readonly SignalBus _signalBus;
        private readonly NetworkTimeManager.NetworkTimeManager _networkTimeManager;

        private int _currentLifesCount;
        /// <summary>
        /// Network-time stamp from which the current restore interval is measured.
        /// </summary>
        private double _lastRestoreTime;
        /// <summary>
        /// Saved so that LoadLastState can charge a life when the state was saved during gameplay.
        /// </summary>
        private GameState _lastGameState;

        private EState _state;

        public LifesManager(Settings lifesManagerSettings, ISaveManager saveManager, GameManager.GameManager gameManager, SignalBus signalBus, NetworkTimeManager.NetworkTimeManager networkTimeManager)
        {
            _managerSettings = lifesManagerSettings;
            _saveManager = saveManager;
            _gameManager = gameManager;
            _signalBus = signalBus;
            _networkTimeManager = networkTimeManager;

            // Subscriptions are made at construction, before Initialize loads the saved state.
            _signalBus?.Subscribe<LifesCallbackSignal>(SendCurrentCount);
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Subscribe<ApplicationPauseSignal>(OnApplicationPause);
            _signalBus?.Subscribe<NetworkTimeReloadedSignal>(OnNetworkTimeReloaded);
        }

        public void Tick()
        {
            switch (_state)
            {
                case EState.Full:
                    break;
                case EState.NotFull:
                    NextTime();
                    if (CurrentLastTime < 0)
                    {
                        RestoreLifeOnTimer();
                    }
                    break;
                case EState.Infinity:
                    NextTime();
                    if (CurrentLastTime < 0)
                    {
                        LoseInfinityLife();
                    }
                    break;
            }
        }

        public void Initialize()
        {
            LoadLastState();
        }

        public void Dispose()
        {
            SaveCurrentState();

            _signalBus?.Unsubscribe<LifesCallbackSignal>(SendCurrentCount);
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Unsubscribe<ApplicationPauseSignal>(OnApplicationPause);
        }

        /// <summary>
        /// Extends an active infinity by the given hours. Otherwise it starts one with full lives
        /// and lifeHours * 3600 seconds; for example, 2 hours gives 7200. The state is set before
        /// CurrentLifesCount so that the setter's broadcast already reports int.MaxValue.
        /// </summary>
        public void AddInfinityLifeHours(int lifeHours)
        {
            int hour = 3600;

            if (_state == EState.Infinity)
            {
                CurrentLastTime += lifeHours * hour;
            }
            else
            {
                _state = EState.Infinity;
                _lastRestoreTime = _networkTimeManager.GetTotalSeconds();
                CurrentLifesCount = _managerSettings.MaxLifesCount;
                CurrentLastTime = lifeHours * hour;
            }
        }

        /// <summary>
        /// Adds one life only in NotFull and leaves the running timer untouched. Reaching the cap
        /// switches to Full and clears the timer. Does nothing in Full or Infinity.
        /// </summary>
        public void RestoreLife()
        {
            if (_state == EState.NotFull)
            {
                _currentLifesCount++;
                if (_currentLifesCount == _managerSettings.MaxLifesCount)
                {
                    _state = EState.Full;
                    CurrentLastTime = -1;
                }
                SendCurrentCount();
            }
        }

        /// <summary>
        /// Called when the timer passes zero. Example with a cap of 5 and 30 minutes per life: at 4
        /// lives the count becomes 5 and the state becomes Full; at 2 lives the count becomes 3 and
        /// the timer restarts at 1800. The restore time is stamped so a later save measures from
        /// this point.
        /// </summary>
        private void RestoreLifeOnTimer()
        {
            if (_currentLifesCount + 1 >= _managerSettings.MaxLifesCount)
            {
                _state = EState.Full;
                CurrentLastTime = -1;
            }
            else
            {
                CurrentLastTime = _managerSettings.RestoreOneLifeInSeconds();
            }
            IncrementCountLife();
            _lastRestoreTime = _networkTimeManager.GetTotalSeconds();
        }

        /// <summary>
        /// Ends infinity with a full counter and no timer.
        /// </summary>
        private void LoseInfinityLife()
        {
            _state = EState.Full;
            CurrentLastTime = -1;
            CurrentLifesCount = _managerSettings.MaxLifesCount;
            _lastRestoreTime = _networkTimeManager.GetTotalSeconds();
        }

        /// <summary>
        /// Only the first loss from Full starts the timer and stamps the restore time. Further
        /// losses in NotFull leave the running timer alone, and Infinity loses nothing.
        /// </summary>
        private void LoseLife()
        {
            switch (_state)
            {
                case EState.Full:
                    _state = EState.NotFull;
                    _lastRestoreTime = _networkTimeManager.GetTotalSeconds();
                    DecrementCountLife();
                    CurrentLastTime = _managerSettings.RestoreOneLifeInSeconds();
                    break;
                case EState.NotFull:
                    DecrementCountLife();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the state against the reloaded clock.
        /// </summary>
        private void OnNetworkTimeReloaded()
        {
            LoadLastState();
        }

        private void SendCurrentCount()
        {
            if (_state == EState.Infinity)
                _signalBus.Fire(new LifesChangedSignal() {Count = int.MaxValue});
            else
                _signalBus.Fire(new LifesChangedSignal() {Count = _currentLifesCount});
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            _lastGameState = signal.NewGameState;
            if (signal.NewGameState == GameState.GameOver) LoseLife();
        }

        private void OnApplicationPause(ApplicationPauseSignal pauseStatus)
        {
            if (pauseStatus.Flag)
            {
                SaveCurrentState();
            }
        }

        /// <summary>
        /// Clamps the count at zero.
        /// </summary>
        private void DecrementCountLife()
        {
            CurrentLifesCount--;

            if (CurrentLifesCount < 0)
            {
                CurrentLifesCount = 0;
            }
        }

        private void IncrementCountLife()
        {
            CurrentLifesCount++;
        }

        private void NextTime()
        {
            // Uses Unity's scaled frame time, so the time scale changes the countdown speed while
            // the app is running.
            CurrentLastTime -= Time.deltaTime;
        }

        /// <summary>
        /// The stored time stamp means different things by state. In NotFull it is the start of the
        /// current interval. In Full it is the current time if saved during gameplay, otherwise the
        /// last restore time. In Infinity it is the absolute end time; for example, now 1000 with
        /// 3600.7 seconds left stores 4600.
        /// </summary>
        private void SaveCurrentState()
        {
            _saveManager.GetActiveStorage().SetLastLifeCount(_currentLifesCount);
            _saveManager.GetActiveStorage().SetLastGameState(_lastGameState);

            switch (_state)
            {
                case EState.Full:
                    if (_lastGameState == GameState.Gameplay)
                    {
                        _saveManager.GetActiveStorage().SetLastPlayingTime(_networkTimeManager.GetTotalSeconds());
                    }
                    else
                    {
                        _saveManager.GetActiveStorage().SetLastPlayingTime(_lastRestoreTime);
                    }

                    break;
                case EState.NotFull:
                    _saveManager.GetActiveStorage().SetLastPlayingTime(_lastRestoreTime);
                    break;
                case EState.Infinity:
                    _saveManager.GetActiveStorage().SetLastPlayingTime(_networkTimeManager.GetTotalSeconds() + (int)CurrentLastTime);
                    break;
            }

            _saveManager.GetActiveStorage().SetStateLifeManager(_state);
        }

        private void LoadLastState()
        {
            _lastRestoreTime = _saveManager.GetActiveStorage().GetLastPlayingTime();
            // A stamp in the future is reset to now and saved, except in Infinity, where the stamp
            // is the end time and is expected to lie ahead.
            if (_lastRestoreTime > _networkTimeManager.GetTotalSeconds() && _saveManager.GetActiveStorage().GetStateLifeManager() != EState.Infinity)
            {
                _lastRestoreTime = _networkTimeManager.GetTotalSeconds();
                _saveManager.GetActiveStorage().SetLastPlayingTime(_lastRestoreTime);
                _saveManager.Save();
            }

            _currentLifesCount = _saveManager.GetActiveStorage().GetLastLifeCount();
            _lastGameState = _saveManager.GetActiveStorage().GetLastGameState();
            _state = _saveManager.GetActiveStorage().GetStateLifeManager();

            if (_state != EState.Infinity)
            {
                // A state saved during gameplay that no longer matches the current game state
                // costs one life.
                if (_gameManager.GetCurrentState() != _lastGameState && _lastGameState == GameState.Gameplay)
                {
                    _currentLifesCount--;
                }

                // Example with 1800 seconds per life and 4000 seconds elapsed: 2 lives are
                // restored, the stamp advances by 3600, and the timer shows 1800 - 400 = 1400.
                double lastRestoreToCurrentTime = _networkTimeManager.GetTotalSeconds() - _lastRestoreTime;
                int fullLifeCount = (int)(lastRestoreToCurrentTime / _managerSettings.RestoreOneLifeInSeconds());
                float endLifeLastTime = _managerSettings.RestoreOneLifeInSeconds() - (float)(lastRestoreToCurrentTime %
                                                                                             _managerSettings.RestoreOneLifeInSeconds());

                _lastRestoreTime += (int)(fullLifeCount * _managerSettings.RestoreOneLifeInSeconds());

                _currentLifesCount += fullLifeCount;
                CurrentLastTime = endLifeLastTime;

                // The cap also handles a Full save, whose elapsed time can restore lives past the
                // cap.
                if (_currentLifesCount >= _managerSettings.MaxLifesCount)
                {
                    _currentLifesCount = _managerSettings.MaxLifesCount;
                    CurrentLastTime = -1;
                    _state = EState.Full;
                }
                else
                {
                    _state = EState.NotFull;
                }
                // Sent directly because the count was written to the field, bypassing the setter.
                _signalBus.Fire(new LifesChangedSignal() {Count = _currentLifesCount});
            }
            else
            {
                // In Infinity the saved stamp is the end time, so the remaining time is end minus
                // now; an expired one ends infinity at once.
                double lastTimeInf = _lastRestoreTime - _networkTimeManager.GetTotalSeconds();
                if (lastTimeInf > 0)
                {
                    CurrentLastTime = (float)lastTimeInf;
                }
                else
                {
                    LoseInfinityLife();
                }
            }
        }

        /// <summary>
        /// Saved with the storage so LoadLastState knows how to read the time stamp.
        /// </summary>
        [Serializable]
        public enum EState
        {
            Full, NotFull, Infinity
        }

        [Serializable]
        public class Settings
        {
            public int MaxLifesCount;
            public float MinuteRestoreOneLife;

            /// <summary>
            /// Example: 30 minutes gives 1800 seconds.
            /// </summary>
            public float RestoreOneLifeInSeconds()
            {
                return MinuteRestoreOneLife * 60f;
            }
        }
    }
}
