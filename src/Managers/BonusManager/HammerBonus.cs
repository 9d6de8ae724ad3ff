/*
 * A bonus whose uses are counted. A start signal for its type marks it active, a stop signal
 * spends one use (an analytics event, a count decrement and a BonusSpentSignal), and a cancel
 * signal deactivates it without spending. It begins in the Stop state, subscribes in its
 * constructor and unsubscribes in Dispose.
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
    public class HammerBonus : IBonus, ITickable, IDisposable
    {
        private readonly AnalyticsGlobalContext _analyticsGlobalContext;
        private readonly IGameAnalyticsGroup _gameAnalyticsGroup;
        private readonly GamePauseManager _gamePauseManager;
        private readonly ISaveManager _saveManager;
        private readonly SignalBus _signalBus;

        public HammerBonus(BonusPlayerSettings settings, BonusBalanceSettings balanceSettings, SignalBus signalBus,
            GamePauseManager gamePauseManager, IGameAnalyticsGroup gameAnalyticsGroup,
            ISaveManager saveManager, AnalyticsGlobalContext analyticsGlobalContext)
        {
            Settings = settings;
            BalanceSettings = balanceSettings;
            _gamePauseManager = gamePauseManager;
            _gameAnalyticsGroup = gameAnalyticsGroup;
            _saveManager = saveManager;
            _analyticsGlobalContext = analyticsGlobalContext;

            _signalBus = signalBus;

            // Forces the inactive state, so the bonus never begins active regardless of the State
            // in the settings passed in.
            Settings.State = BonusState.Stop;

            _signalBus?.Subscribe<StartBonusSignal>(Start);
            _signalBus?.Subscribe<CancelBonusSignal>(Cancel);
            _signalBus?.Subscribe<StopBonusSignal>(Stop);
        }

        /// <summary>
        /// Held by reference, so changes to CountBonus and State made here are seen by every holder
        /// of this object.
        /// </summary>
        public BonusPlayerSettings Settings { get; }
        public BonusBalanceSettings BalanceSettings { get; }

        public void Tick()
        {
        }

        public void Start(StartBonusSignal type)
        {
            if (type.BonusType == Settings.Type)
            {
                Debug.Log($"Bonus {Settings.Type} start");
                Settings.State = BonusState.Start;
            }
        }

        /// <summary>
        /// With CountBonus at 3, Start then Stop leaves 2 and fires one BonusSpentSignal. A Stop
        /// while the bonus is not started changes nothing.
        /// </summary>
        public void Stop(StopBonusSignal type)
        {
            if (type.BonusType == Settings.Type && Settings.State == BonusState.Start)
            {
                // The analytics event is reported before the state and count change.
                _gameAnalyticsGroup.ItemSpent(AnalyticsHelper.ConvertType(Settings.Type));

                Settings.State = BonusState.Stop;
                Settings.CountBonus--;
                _signalBus.Fire(new BonusSpentSignal {BonusType = Settings.Type});

                Debug.Log($"Bonus {Settings.Type} stop");
            }
        }

        /// <summary>
        /// Start followed by Cancel leaves CountBonus unchanged.
        /// </summary>
        public void Cancel(CancelBonusSignal type)
        {
            if (type.BonusType == Settings.Type && Settings.State == BonusState.Start)
            {
                Settings.State = BonusState.Stop;

                Debug.Log($"Bonus {Settings.Type} stop");
            }
        }

        public float GetLastTime()
        {
            // Works as a flag: 1 while the bonus is active, 0 otherwise.
            return Settings.State == BonusState.Start ? 1 : 0;
        }

        public float GetNormalLastTime()
        {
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

        public class Factory : PlaceholderFactory<BonusPlayerSettings, BonusBalanceSettings, HammerBonus> { }
    }
}
