/*
 * Keeps a set of user properties current from game signals and pushes them to all analytics sinks.
 * Initialize subscribes seven handlers on the Zenject SignalBus. Each handler writes one or more
 * fields of the shared AnalyticsUserProperties object and then, except for lives, sends the whole
 * property dictionary through the analytics group. Dispose removes the same seven subscriptions.
 */
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.BoosterManager.Signals;
using Game.Managers.CoinManager.Signals;
using Game.Managers.LifesManager.Signals;
using Game.Systems.AnalyticsSystem.Signals;
using Zenject;
using SignalBus = Zenject.SignalBus;
using BonusAcquireSignal = Game.Managers.BonusManager.Signals.BonusAcquireSignal;
using BonusSpentSignal = Game.Managers.BonusManager.Signals.BonusSpentSignal;
using BoosterAcquireSignal = Game.Managers.BoosterManager.Signals.BoosterAcquireSignal;
using BoosterSpentSignal = Game.Managers.BoosterManager.Signals.BoosterSpentSignal;

namespace Game.Systems.AnalyticsSystem.Handlers
{
    public class AnalyticsPropertiesHandler : IInitializable, System.IDisposable
    {
        private readonly AnalyticsGlobalContext _analyticsGlobalContext;
        private readonly BonusManager _bonusManager;
        private readonly BoosterManager _boosterManager;
        private readonly IGameAnalyticsGroup _gameAnalytics;
        private readonly SignalBus _signalBus;
        /// <summary>
        /// Mutable snapshot shared by all handlers; every sync sends its full GetDictionary()
        /// result, not only the field that changed.
        /// </summary>
        private readonly AnalyticsUserProperties _userProperties;

        public AnalyticsPropertiesHandler(SignalBus signalBus,
            AnalyticsUserProperties userProperties,
            IGameAnalyticsGroup gameAnalytics,
            BoosterManager boosterManager,
            BonusManager bonusManager,
            AnalyticsGlobalContext analyticsGlobalContext
        )
        {
            _signalBus = signalBus;
            _userProperties = userProperties;
            _gameAnalytics = gameAnalytics;
            _boosterManager = boosterManager;
            _bonusManager = bonusManager;
            _analyticsGlobalContext = analyticsGlobalContext;
        }

        /// <summary>
        /// TryUnsubscribe does not throw for a handler that was never subscribed, so Dispose does
        /// not fail if Initialize never ran.
        /// </summary>
        public void Dispose()
        {
            _signalBus.TryUnsubscribe<AnalyticsLevelProgressSignal>(OnLevelProgress);
            _signalBus.TryUnsubscribe<LifesChangedSignal>(OnLifesChanged);
            _signalBus.TryUnsubscribe<BonusSpentSignal>(OnBonusSpent);
            _signalBus.TryUnsubscribe<BoosterSpentSignal>(OnBoosterSpent);
            _signalBus.TryUnsubscribe<BonusAcquireSignal>(OnBonusAcquire);
            _signalBus.TryUnsubscribe<BoosterAcquireSignal>(OnBoosterAcquire);
            _signalBus.TryUnsubscribe<CoinsUpdatedSignal>(OnCoinsUpdated);
        }

        public void Initialize()
        {
            _signalBus.Subscribe<AnalyticsLevelProgressSignal>(OnLevelProgress);
            _signalBus.Subscribe<LifesChangedSignal>(OnLifesChanged);
            _signalBus.Subscribe<BonusSpentSignal>(OnBonusSpent);
            _signalBus.Subscribe<BoosterSpentSignal>(OnBoosterSpent);
            _signalBus.Subscribe<BonusAcquireSignal>(OnBonusAcquire);
            _signalBus.Subscribe<BoosterAcquireSignal>(OnBoosterAcquire);
            _signalBus.Subscribe<CoinsUpdatedSignal>(OnCoinsUpdated);
        }

        /// <summary>
        /// The property is set first and the sync follows: with Count 150, CurrencyInCoins becomes
        /// 150 and the dictionary sent carries it. Reversing the two lines would send the previous
        /// value.
        /// </summary>
        private void OnCoinsUpdated(CoinsUpdatedSignal obj)
        {
            _userProperties.CurrencyInCoins = obj.Count;
            SyncProperties();
        }

        /// <summary>
        /// Sends the current GetDictionary() result to every sink in the group; all syncing
        /// handlers funnel through here.
        /// </summary>
        private void SyncProperties()
        {
            _gameAnalytics.UpdateUserProperties(_userProperties.GetDictionary());
        }

        /// <summary>
        /// The count is read from BoosterManager rather than from the signal. Only Acceleration and
        /// StartPack map to properties; other booster types still refresh CurrencyInItems and sync.
        /// </summary>
        private void OnBoosterAcquire(BoosterAcquireSignal obj)
        {
            if (obj.BoosterType == BoosterType.Acceleration)
            {
                _userProperties.BoostSpeedMultCount =
                    _boosterManager.GetBooster(obj.BoosterType).Settings.CountBooster;
            }

            if (obj.BoosterType == BoosterType.StartPack)
            {
                _userProperties.BoostResourcesMultCount =
                    _boosterManager.GetBooster(obj.BoosterType).Settings.CountBooster;
            }

            _userProperties.CurrencyInItems = _analyticsGlobalContext.GetCoinsInItems();
            SyncProperties();
        }

        /// <summary>
        /// Only the MultifunctionalHammer bonus has a count property; every bonus still recomputes
        /// CurrencyInItems from the global context before syncing.
        /// </summary>
        private void OnBonusAcquire(BonusAcquireSignal obj)
        {
            if (obj.BonusType == BonusType.MultifunctionalHammer)
            {
                _userProperties.BoostHammerCount =
                    _bonusManager.GetBonus(obj.BonusType).Settings.CountBonus;
            }

            _userProperties.CurrencyInItems = _analyticsGlobalContext.GetCoinsInItems();
            SyncProperties();
        }

        /// <summary>
        /// Stores the count without calling SyncProperties, so the new life count reaches analytics
        /// only with the next sync triggered by another signal.
        /// </summary>
        private void OnLifesChanged(LifesChangedSignal obj)
        {
            _userProperties.LifeCount = obj.Count;
        }

        /// <summary>
        /// Same logic as OnBoosterAcquire; both read the manager's current count, so acquiring and
        /// spending need no arithmetic here.
        /// </summary>
        private void OnBoosterSpent(BoosterSpentSignal obj)
        {
            if (obj.BoosterType == BoosterType.Acceleration)
            {
                _userProperties.BoostSpeedMultCount =
                    _boosterManager.GetBooster(obj.BoosterType).Settings.CountBooster;
            }

            if (obj.BoosterType == BoosterType.StartPack)
            {
                _userProperties.BoostResourcesMultCount =
                    _boosterManager.GetBooster(obj.BoosterType).Settings.CountBooster;
            }

            _userProperties.CurrencyInItems = _analyticsGlobalContext.GetCoinsInItems();
            SyncProperties();
        }

        /// <summary>
        /// Same logic as OnBonusAcquire, applied to spent bonuses.
        /// </summary>
        private void OnBonusSpent(BonusSpentSignal obj)
        {
            if (obj.BonusType == BonusType.MultifunctionalHammer)
            {
                _userProperties.BoostHammerCount =
                    _bonusManager.GetBonus(obj.BonusType).Settings.CountBonus;
            }

            _userProperties.CurrencyInItems = _analyticsGlobalContext.GetCoinsInItems();
            SyncProperties();
        }

        /// <summary>
        /// Copies the signal's Level into LevelProgress and syncs immediately.
        /// </summary>
        private void OnLevelProgress(AnalyticsLevelProgressSignal obj)
        {
            _userProperties.LevelProgress = obj.Level;
            SyncProperties();
        }
    }
}
