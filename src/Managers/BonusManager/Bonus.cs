/*
 * A single timed bonus driven by bus signals. A StartBonusSignal of its own type sets
 * Settings.State to Start and loads the countdown from BalanceSettings.Time. Tick then subtracts
 * frame time only while the game is unpaused and in Gameplay, and once the countdown drops below
 * zero it fires StopBonusSignal. Stop handles that signal by reporting analytics, setting the
 * state to Stop, decrementing CountBonus and resetting the timer. Cancel goes through the same
 * Stop path, so a cancelled bonus is also counted as spent. Dispose removes the three
 * subscriptions made in the constructor.
 */
using System;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using UnityEngine;
using Zenject;

namespace Game.Managers.BonusManager
{
    public class Bonus : IBonus, ITickable, IDisposable
    {
        public class Factory : PlaceholderFactory<BonusPlayerSettings, BonusBalanceSettings, Bonus>
        {
        }

        private readonly IGameAnalyticsGroup _gameAnalyticsGroup;
        private readonly GameManager.GameManager _gameManager;
        private readonly GamePauseManager _gamePauseManager;
        private readonly ISaveManager _saveManager;
        private readonly SignalBus _signalBus;
        /// <summary>
        /// -1 marks "no countdown running"; Stop resets to it, and Start overwrites it with the
        /// full duration.
        /// </summary>
        private float _currentTime = -1;

        public Bonus(
            BonusPlayerSettings settings,
            BonusBalanceSettings balanceSettings,
            SignalBus signalBus,
            GameManager.GameManager gameManager,
            GamePauseManager gamePauseManager,
            ISaveManager saveManager,
            IGameAnalyticsGroup gameAnalyticsGroup)
        {
            _gameManager = gameManager;
            _gamePauseManager = gamePauseManager;
            _saveManager = saveManager;
            _gameAnalyticsGroup = gameAnalyticsGroup;

            Settings = settings;
            BalanceSettings = balanceSettings;
            _signalBus = signalBus;
            // Every Bonus instance receives every bonus signal of each type, which is why each
            // handler first compares the signal's BonusType with Settings.Type.
            _signalBus?.Subscribe<StartBonusSignal>(Start);
            _signalBus?.Subscribe<CancelBonusSignal>(Cancel);
            _signalBus?.Subscribe<StopBonusSignal>(Stop);
        }

        public BonusPlayerSettings Settings { get; }
        public BonusBalanceSettings BalanceSettings { get; }

        public void Tick()
        {
            // Time only drains while the bonus runs, the game is not paused and the state is
            // Gameplay; in any other case the remaining time stays frozen.
            if (Settings.State == BonusState.Start && !_gamePauseManager.IsPaused() &&
                _gameManager.GetCurrentState() == GameState.Gameplay)
            {
                _currentTime -= Time.deltaTime;
                if (_currentTime < 0)
                {
                    // Firing the signal, rather than calling Stop directly, lets other subscribers
                    // such as BonusAviabilityHandler react to the end too. Stop switches the state
                    // away from Start, so this fires once per run.
                    _signalBus.Fire(new StopBonusSignal {BonusType = Settings.Type});
                }
            }
        }

        public void Start(StartBonusSignal type)
        {
            // Start neither checks CountBonus nor the current state, so a repeated start of a
            // running bonus restarts its countdown at the full Time.
            if (type.BonusType == Settings.Type)
            {
                Debug.Log("Bonus " + Settings.Type + " start");
                Settings.State = BonusState.Start;
                _currentTime = BalanceSettings.Time;
            }
        }

        public void Stop(StopBonusSignal type)
        {
            // The State check makes a stop or cancel of an idle bonus a no-op, so the count is not
            // decremented and analytics is not reported for it.
            if (type.BonusType == Settings.Type && Settings.State == BonusState.Start)
            {
                _gameAnalyticsGroup.ItemSpent(AnalyticsHelper.ConvertType(Settings.Type));

                Settings.State = BonusState.Stop;
                // Decremented on every real stop, whether the timer expired or the bonus was
                // cancelled.
                Settings.CountBonus--;
                _currentTime = -1;

                Debug.Log("Bonus " + Settings.Type + " stop");
            }
        }

        public void Cancel(CancelBonusSignal type)
        {
            Stop(new StopBonusSignal {BonusType = type.BonusType});
        }

        public float GetLastTime()
        {
            return _currentTime;
        }

        /// <summary>
        /// Returns the elapsed fraction of the run, for example Time 10 with 4 seconds left gives 1
        /// - 4/10 = 0.6.
        /// </summary>
        public float GetNormalLastTime()
        {
            // Guards the division when Time is zero or negative, in which case 0 is returned.
            if (BalanceSettings.Time > 0)
            {
                return 1 - _currentTime / BalanceSettings.Time;
            }

            return 0;
        }

        public string GetBonusIcon()
        {
            return Settings.Icon;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<StartBonusSignal>(Start);
            _signalBus?.Unsubscribe<CancelBonusSignal>(Cancel);
            _signalBus?.Unsubscribe<StopBonusSignal>(Stop);
        }
    }
}
