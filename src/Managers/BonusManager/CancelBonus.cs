/*
 * A bonus with no count or timer. It subscribes to start, stop and cancel signals in its
 * constructor, reacts only to signals carrying its own type, and switches the State of its
 * settings between Start and Stop. Stopping and cancelling have the same effect, its
 * remaining-time queries always return 0, and Dispose removes the subscriptions.
 */
using System;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.GameManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.BonusManager
{
    public class CancelBonus : IBonus, ITickable, IDisposable
    {
        private readonly GamePauseManager _gamePauseManager;
        private readonly SignalBus _signalBus;

        public CancelBonus(BonusPlayerSettings settings, BonusBalanceSettings balanceSettings,
            SignalBus signalBus,
            GamePauseManager gamePauseManager)
        {
            // BonusPlayerSettings is a class held by reference, so State changes made here are
            // seen by every holder of the same object.
            Settings = settings;
            BalanceSettings = balanceSettings;
            _gamePauseManager = gamePauseManager;

            _signalBus = signalBus;

            _signalBus?.Subscribe<StartBonusSignal>(Start);
            _signalBus?.Subscribe<CancelBonusSignal>(Cancel);
            _signalBus?.Subscribe<StopBonusSignal>(Stop);
        }

        public BonusPlayerSettings Settings { get; }
        public BonusBalanceSettings BalanceSettings { get; }

        public void Tick()
        {
        }

        /// <summary>
        /// Sets Start whenever the type matches, even if the bonus is already started.
        /// </summary>
        public void Start(StartBonusSignal type)
        {
            if (type.BonusType == Settings.Type)
            {
                Debug.Log($"Bonus {Settings.Type} start");
                Settings.State = BonusState.Start;
            }
        }

        public void Stop(StopBonusSignal type)
        {
            // Only a started bonus moves to Stop; a stop signal for an idle bonus is ignored.
            if (type.BonusType == Settings.Type && Settings.State == BonusState.Start)
            {
                Settings.State = BonusState.Stop;
                Debug.Log($"Bonus {Settings.Type} stop");
            }
        }

        public void Cancel(CancelBonusSignal type)
        {
            if (type.BonusType == Settings.Type && Settings.State == BonusState.Start)
            {
                Settings.State = BonusState.Stop;
                Debug.Log($"Bonus {Settings.Type} stop");
            }
        }

        /// <summary>
        /// Always 0, so unlike HammerBonus this bonus never reports itself as active through this
        /// value.
        /// </summary>
        public float GetLastTime()
        {
            return 0;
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

        /// <summary>
        /// Zenject factory that builds an instance from the two settings objects passed to Create.
        /// </summary>
        public class Factory : PlaceholderFactory<BonusPlayerSettings, BonusBalanceSettings, CancelBonus> { }
    }
}
