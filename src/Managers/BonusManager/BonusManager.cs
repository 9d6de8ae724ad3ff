/*
 * Owns the live bonus objects, one for CancelTask and one for MultifunctionalHammer, and persists
 * their player settings through the active save storage. Initialize loads the saved settings,
 * falling back to stored defaults, builds both bonuses through their factories and then
 * subscribes. Tick forwards each frame to every bonus. Dispose and application pause save the
 * current settings, and Dispose also unsubscribes. Leaving play for game over, menu or victory
 * fires CancelBonusSignal for every bonus type. Count changes made through
 * Increase/DecreaseBonusCount fire BonusCountChangedSignal, so listeners such as the availability
 * handler recheck.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Helpers;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Zenject;

namespace Game.Managers.BonusManager
{
    public class BonusManager : IInitializable, ITickable, IDisposable
    {
        private readonly ISaveManager _saveManager;
        private readonly SignalBus _signalBus;

        /// <summary>
        /// Null until Initialize builds it. Tick and GetBonuses tolerate that, but GetBonus and the
        /// count methods need Initialize to have run first.
        /// </summary>
        private Dictionary<BonusType, IBonus> _bonusesDictionary;

        private readonly List<BonusPlayerSettings> _defaultBonusPlayerSettings;
        private readonly List<BonusBalanceSettings> _bonusBalanceSettings;

        private readonly Bonus.Factory _bonusFactory;
        private readonly HammerBonus.Factory _hammerBonusFactory;
        private readonly CancelBonus.Factory _cancelBonusFactory;

        /// <summary>
        /// Set only after loading, so SaveCurrentState never writes from a dictionary that was not
        /// built. It is cleared in Dispose after the final save.
        /// </summary>
        private bool _isInitialized;

        public BonusManager(ISaveManager saveManager, List<BonusPlayerSettings> bonusPlayerSettings,
            List<BonusBalanceSettings> bonusBalanceSettings, Bonus.Factory bonusFactory, HammerBonus.Factory hammerBonusFactory,
            CancelBonus.Factory cancelBonusFactory, SignalBus signalBus)
        {
            _saveManager = saveManager;
            _signalBus = signalBus;

            _defaultBonusPlayerSettings = bonusPlayerSettings;
            _bonusBalanceSettings = bonusBalanceSettings;
            _bonusFactory = bonusFactory;
            _cancelBonusFactory = cancelBonusFactory;
            _hammerBonusFactory = hammerBonusFactory;
        }

        public void Initialize()
        {
            LoadLastState();

            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Subscribe<ApplicationPauseSignal>(OnApplicationPause);
            
            _isInitialized = true;
        }

        public void Tick()
        {
            // The manager drives each bonus's Tick itself, so a bonus's countdown only advances
            // through this loop.
            if (_bonusesDictionary != null)
            {
                foreach (var val in _bonusesDictionary)
                {
                    val.Value.Tick();
                }
            }
        }

        public void Dispose()
        {
            SaveCurrentState();
            
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Unsubscribe<ApplicationPauseSignal>(OnApplicationPause);

            _isInitialized = false;
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Only these three target states cancel bonuses; other transitions, such as pausing,
            // leave a running bonus as it is.
            if (signal.NewGameState == GameState.GameOver || signal.NewGameState == GameState.Menu ||
                signal.NewGameState == GameState.Victory)
            {
                // Signals go out for every enum value, not just the two built types. Each Bonus
                // filters by type, and Stop's state check means only a running bonus spends a
                // count.
                var allTypes = (BonusType[]) System.Enum.GetValues(typeof(BonusType));
                foreach (var type in allTypes)
                {
                    _signalBus.Fire(new CancelBonusSignal {BonusType = type});
                }
            }
        }

        public void OnApplicationPause(ApplicationPauseSignal signal)
        {
            if (signal.Flag)
            {
                SaveCurrentState();
            }
        }

        public IBonus[] GetBonuses()
        {
            // Before Initialize this yields an empty array instead of throwing.
            return _bonusesDictionary?.Values.ToArray() ?? new IBonus[0];
        }

        public IBonus GetBonus(BonusType type)
        {
            // Throws KeyNotFoundException for any type other than the two built in LoadLastState.
            return _bonusesDictionary[type];
        }

        public void IncreaseBonusCount(BonusType type, int count)
        {
            // Changes the same Settings object that SaveCurrentState later writes out, so the new
            // count is persisted on the next save.
            _bonusesDictionary[type].Settings.CountBonus += count;
            _signalBus?.Fire(new BonusCountChangedSignal());
            // Only increases announce an acquisition; decreases fire just the count-changed
            // signal.
            _signalBus?.Fire(new BonusAcquireSignal() {BonusType = type});
        }

        public void DecreaseBonusCount(BonusType type, int count)
        {
            _bonusesDictionary[type].Settings.CountBonus -= count;
            _signalBus?.Fire(new BonusCountChangedSignal());
        }

        private void SaveCurrentState()
        {
            if (_isInitialized)
            {
                var tempSettings = new List<BonusPlayerSettings>();
                // Saves one settings entry per live bonus, in dictionary order.
                _bonusesDictionary.ToArray()
                    .ForEach(x => { tempSettings.Add(x.Value.Settings); });
                _saveManager.GetActiveStorage().SetBonusesSettings(tempSettings.ToArray());
            }
        }

        private void LoadLastState()
        {
            var tmpSettings = _saveManager.GetActiveStorage().GetBonusesSettings();
            // Null means nothing was saved yet: the defaults are used and stored right away, so
            // the storage holds settings from the first run on.
            if (tmpSettings == null)
            {
                tmpSettings = _defaultBonusPlayerSettings.ToArray();
                _saveManager.GetActiveStorage().SetBonusesSettings(tmpSettings);
            }

            _bonusesDictionary?.Clear();
            // For each type the saved entry is preferred, else the default. Balance settings
            // always come from the installer list. Each First call throws if its list has no entry
            // for that type.
            _bonusesDictionary = new Dictionary<BonusType, IBonus>
            {
                {
                    BonusType.CancelTask, _cancelBonusFactory.Create(
                        new BonusPlayerSettings(tmpSettings.Any(x => x.Type == BonusType.CancelTask) ? tmpSettings.First(x => x.Type == BonusType.CancelTask) : _defaultBonusPlayerSettings.First(x => x.Type == BonusType.CancelTask)),
                        _bonusBalanceSettings.First(x => x.Type == BonusType.CancelTask))
                },
                {
                    BonusType.MultifunctionalHammer, _hammerBonusFactory.Create(
                        new BonusPlayerSettings(tmpSettings.Any(x => x.Type == BonusType.MultifunctionalHammer) ? tmpSettings.First(x => x.Type == BonusType.MultifunctionalHammer) : _defaultBonusPlayerSettings.First(x => x.Type == BonusType.MultifunctionalHammer)),
                        _bonusBalanceSettings.First(x => x.Type == BonusType.MultifunctionalHammer))
                }
            };
        }
    }
}
