/*
 * Keeps the player's booster counts in memory and in the active save storage. Initialize reads the
 * saved per-type counts, or writes the defaults when none exist. It then wraps copies of those
 * counts, together with the balance settings, into Booster objects. Callers read and change counts
 * through GetBooster and the Increase and Decrease methods, which fire count signals. State is
 * written back on an application pause and on Dispose, and every booster's Apply runs when a
 * start-applied signal arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Helpers;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.BoosterManager.Signals;
using Game.Managers.GameManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using Zenject;

namespace Game.Managers.BoosterManager
{
#pragma warning disable 649
    /// <summary>
    /// Owns one IBooster per type, built from saved counts, and applies them all when the scene pass
    /// of the boosters starts.
    /// </summary>
    public class BoosterManager : IInitializable, IDisposable
    {
        private readonly ISaveManager _saveManager; 
        private readonly SignalBus _signalBus;
        private readonly List<BoosterPlayerSettings> _defaultBoostersPlayerSettings;
        private readonly List<BoosterBalanceSettings> _boostersBalanceSettings;
        private readonly IGameAnalyticsGroup _gameAnalyticsGroup;
        private readonly AnalyticsGlobalContext _analyticsGlobalContext;
        
        /// <summary>
        /// Only Initialize fills this, with exactly the Acceleration and StartPack entries; it
        /// stays null until then.
        /// </summary>
        private Dictionary<BoosterType, IBooster> _boostersDictionary;
        
        private bool _isInitialized;
#pragma warning restore 649
        
        public BoosterManager(ISaveManager saveManager, SignalBus signalBus, List<BoosterPlayerSettings> boostersPlayerSettings, 
            List<BoosterBalanceSettings> boosterBalanceSettings, IGameAnalyticsGroup gameAnalyticsGroup, 
            AnalyticsGlobalContext analyticsGlobalContext)
        {
            _saveManager = saveManager;
            _signalBus = signalBus;
            _defaultBoostersPlayerSettings = boostersPlayerSettings;
            _boostersBalanceSettings = boosterBalanceSettings;
            _gameAnalyticsGroup = gameAnalyticsGroup;
            _analyticsGlobalContext = analyticsGlobalContext;
            
            // Subscribing in the constructor means signals can arrive before Initialize builds the
            // dictionary; SaveCurrentState guards this with _isInitialized, but
            // OnBoostersStartApplied does not.
            _signalBus?.Subscribe<ApplicationPauseSignal>(OnApplicationPause);
            _signalBus?.Subscribe<BoostersStartAppliedSignal>(OnBoostersStartApplied);
        }
        
        /// <summary>
        /// Calls Apply on every booster in the dictionary and ignores the types carried by the
        /// start signal.
        /// </summary>
        private void OnBoostersStartApplied()
        {
            _boostersDictionary.ToArray().ForEach(x => x.Value.Apply());
        }

        public void OnApplicationPause(ApplicationPauseSignal signal)
        {
            // Only a pause (Flag true) triggers a save; resuming does nothing.
            if (signal.Flag)
                SaveCurrentState();
        }
        
        /// <summary>
        /// Direct dictionary lookup: a type without an entry, such as UpgradeBuildings, throws
        /// KeyNotFoundException, and a call before Initialize meets a null dictionary.
        /// </summary>
        public IBooster GetBooster(BoosterType boosterType)
        {
            return _boostersDictionary[boosterType];
        }
        
        public IBooster[] GetBonuses()
        {
            // Unlike GetBooster, this returns an empty array before Initialize instead of
            // throwing.
            return _boostersDictionary?.Values.ToArray() ?? new IBooster[0];
        }
        
        public void IncreaseBoosterCount(BoosterType boosterType, int count)
        {
            var booster = GetBooster(boosterType);
            // Changes the count on the Booster's own copy of the settings, which SaveCurrentState
            // writes later; e.g. 2 plus 3 holds 5 in memory until the next save.
            booster.Settings.CountBooster += count;
            
            _signalBus.Fire(new BoosterCountChangedSignal());
            _signalBus.Fire(new BoosterAcquireSignal { BoosterType = boosterType });
        }
        
        public void DecreaseBoosterCount(BoosterType boosterType, int count)
        {
            var booster = GetBooster(boosterType);
            // A decrease fires only the count-changed signal; no acquire or spent signal is fired
            // here.
            booster.Settings.CountBooster -= count;
            
            _signalBus.Fire(new BoosterCountChangedSignal());
        }
        
        public void Initialize()
        {
            var playerSettings = _saveManager.GetActiveStorage().GetBoostersSettings();

            // No saved settings means a first run: the defaults are copied into an array and
            // stored at once, so later reads find them.
            if (playerSettings == null)
            {
                playerSettings = _defaultBoostersPlayerSettings.ToArray();
                _saveManager.GetActiveStorage().SetBoostersSettings(playerSettings);
            }

            // Each Booster gets a fresh copy of its saved player settings, made by the copy
            // constructor, plus the shared balance entry of the same type; First throws
            // InvalidOperationException if either list lacks that type.
            _boostersDictionary = new Dictionary<BoosterType, IBooster>
            {
                {
                    BoosterType.Acceleration,
                    new Booster(new BoosterPlayerSettings(playerSettings.First(x => x.Type == BoosterType.Acceleration)),
                        _boostersBalanceSettings.First(x => x.Type == BoosterType.Acceleration), _signalBus, _gameAnalyticsGroup, _saveManager, _analyticsGlobalContext)
                },
                {
                    BoosterType.StartPack,
                    new Booster(
                        new BoosterPlayerSettings(playerSettings.First(x => x.Type == BoosterType.StartPack)),
                        _boostersBalanceSettings.First(x => x.Type == BoosterType.StartPack), _signalBus, _gameAnalyticsGroup, _saveManager, _analyticsGlobalContext)
                }
            };
            
            _isInitialized = true;
        }
        
        public void Dispose()
        {
            // The save runs before _isInitialized is cleared; in the reverse order
            // SaveCurrentState would skip the write.
            SaveCurrentState();
            
            _signalBus?.Unsubscribe<BoostersStartAppliedSignal>(OnBoostersStartApplied);
            _signalBus?.Unsubscribe<ApplicationPauseSignal>(OnApplicationPause);
            
            _isInitialized = false;
        }
        
        private void SaveCurrentState()
        {
            if (_isInitialized)
            {
                var tempSettings = new List<BoosterPlayerSettings>();
                // Collects the Settings of every booster in dictionary order and replaces the
                // stored array with them.
                _boostersDictionary.ToArray().ForEach(x => tempSettings.Add(x.Value.Settings));
                _saveManager.GetActiveStorage().SetBoostersSettings(tempSettings.ToArray());
            }
        }
    }
}
