/*
 * Owns the spell point pool and the spells available on the current level. Once level settings are
 * ready, it creates one Spell per configured entry through the factory and fires
 * SpellCreatedSignal for each. During unpaused gameplay, each Tick fills the pool at a fixed rate
 * and advances every spell's timer. ApplySpell charges the cost through a
 * DecreaseSpellPointSignal, updates achievement progress and starts the spell. SpellStopedSignal
 * and LevelCompletedSignal feed further achievement checks.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Helpers;
using Game.Managers.AchievementManager;
using Game.Managers.GameManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SocialPlatformManager.Signals;
using Game.Managers.SpellManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.SpellManager
{
    public class SpellManager : ITickable, IInitializable, System.IDisposable
    {
        private readonly GameManager.GameManager _gameManager;
        private readonly GamePauseManager _gamePauseManager;
        private readonly LevelSettingsManager.LevelSettingsManager _levelSettingsManager;
        /// <summary>
        /// Pool gain per second of gameplay.
        /// </summary>
        private readonly float _pointPerSecond;

        private readonly SignalBus _signalBus;
        private readonly List<SpellBalanceSettings> _spellBalanceSettings;
        private readonly Spell.Factory _spellFactory;
        private readonly Dictionary<ESpellType, Spell> _spells;
        private readonly AchievementManager.AchievementManager _achievementManager;
        private readonly SpellAviabilityHandler _spellAviabilityHandler;

        /// <summary>
        /// Upper bound of the pool, and the divisor used by GetCurrentSpellProgress.
        /// </summary>
        private readonly float _maxSpell = 100;

        private Helpers.Timer _timer = new Helpers.Timer(1, -1);
        /// <summary>
        /// Counts Acceleration casts; nothing in this class resets it.
        /// </summary>
        private int _accelerationSpellCounter;
        private float _currentSpell;
        /// <summary>
        /// Counts casts since the last SpellStopedSignal of any spell.
        /// </summary>
        private int _spellCounter;
        private bool _isSpellUsed;

        public SpellManager(GameManager.GameManager gameManager, SpellBalanceSettings[] spellBalanceSettings, SignalBus signalBus,
            GamePauseManager gamePauseManager, LevelSettingsManager.LevelSettingsManager levelSettingsManager, Spell.Factory spellFactory, float pointPerSecond, AchievementManager.AchievementManager achievementManager)
        {
            _gameManager = gameManager;
            _gamePauseManager = gamePauseManager;

            _pointPerSecond = pointPerSecond;
            _spellBalanceSettings = new List<SpellBalanceSettings>(spellBalanceSettings);
            _spells = new Dictionary<ESpellType, Spell>();
            _achievementManager = achievementManager;
            _spellFactory = spellFactory;
            _signalBus = signalBus;
            _levelSettingsManager = levelSettingsManager;

            _currentSpell = 0f;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
            _signalBus?.Unsubscribe<LevelCompletedSignal>(OnLevelCompleted);
            _signalBus?.Unsubscribe<SpellStopedSignal>(OnSpellStopped);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
            _signalBus?.Subscribe<LevelCompletedSignal>(OnLevelCompleted);
            _signalBus?.Subscribe<SpellStopedSignal>(OnSpellStopped);
            // Handles settings that were ready before the subscription above, whose signal would
            // otherwise have been missed.
            if (_levelSettingsManager.IsInitialized())
            {
                OnLevelSettingsInitialized();
            }
        }

        public void Tick()
        {
            if (!_gamePauseManager.IsPaused())
            {
                if (_gameManager.GetCurrentState().Equals(Managers.GameManager.GameState.Gameplay))
                {
                    // The pool and spell timers advance only while unpaused in Gameplay, so a
                    // pause also freezes a running spell. At 2 points per second, an empty pool
                    // fills in 50 seconds.
                    IncreasePoint(_pointPerSecond * Time.deltaTime);

                    _spells.Values.ForEach(x => x.Tick());
                }
            }
        }

        private void OnLevelSettingsInitialized() 
        {
            _levelSettingsManager.GetLevelSettings().SpellsOnLevel.ForEach(x =>
            {
                _signalBus.Fire(new SpellCreatedSignal()
                {
                    Settings = x
                });
                
                var spell = _spellFactory.Create(_spellBalanceSettings.Find(y => y.SpellType == x.SpellType), x);
                // Dictionary.Add throws on a repeated key, so a level must list each spell type
                // only once.
                _spells.Add(spell.GetSpellType(), spell);
            });
        }

        public float GetCurrentSpellProgress()
        {
               // Ranges from 0 to 1 because the pool is clamped to 0..100; for example, 25 points
               // gives 0.25.
               return _currentSpell / _maxSpell;
        }

        public void ApplySpell(ESpellType type)
        {
            // Throws KeyNotFoundException for a type not on the current level; HasSpell reports
            // whether a type is present.
            var spell = _spells[type];
            _isSpellUsed = true;
            // Only requests the cost; SpellChangedHandler removes it over the following frames.
            _signalBus.Fire(new DecreaseSpellPointSignal {Point = spell.GetLevelSettings().Value});
            CheckAchievements(type);
            spell.Apply();
        }

        private void CheckAchievements(ESpellType type)
        {
            switch (type)
            {
                case ESpellType.Acceleration:
                    _accelerationSpellCounter++;
                    _spellCounter++;
                    
                    // Fires on the third Acceleration cast and on every one after it, since the
                    // counter keeps growing.
                    if (_accelerationSpellCounter >= 3)
                    {
                        _signalBus.Fire(new AchievementProgressedSignal(){Event = "acceleration_3_times"});
                    }
                    break;

                case ESpellType.AdditionalResources:
                    _spellCounter++;
                    break;
                
                case ESpellType.AdditionalWorker:
                    _spellCounter++;
                    break;
                
                case ESpellType.BonusResources:
                    _spellCounter++;
                    break;
            }
            
            // Usage is recorded for every type, including any type the switch skips.
            _achievementManager.SetSpellUsage(type);
            
            if (_achievementManager.IsAllSpellUsed())
            {
                _signalBus.Fire(new AchievementProgressedSignal(){Event = "use_all_bonuses"});
            }

            // Reached by two casts with no spell stopping in between, such as Acceleration
            // followed by BonusResources while Acceleration still runs.
            if (_spellCounter >= 2)
            {
                _signalBus.Fire(new AchievementProgressedSignal(){Event = "double_bonus"});
            }
        }

        private void OnLevelCompleted(LevelCompletedSignal signal)
        {
            // Fires only past level 10, and only when HasUsedSpell is true, that is no spell was
            // cast in this level.
            if (signal.Level > 10 && HasUsedSpell())
            {
                _signalBus.Fire(new AchievementProgressedSignal(){Event = "level_without_spells"});
                
                if (signal.Stars == 3)
                {
                    _signalBus.Fire(new AchievementProgressedSignal(){Event = "gold_without_bonus"});
                }
            }
        }

        public void OnSpellStopped()
        {
            // Any spell stopping restarts the double_bonus count.
            _spellCounter = 0;
        }

        public SpellBalanceSettings GetSpellBalanceSettings(ESpellType type)
        {
            // Prefers the created instance's settings, otherwise searches the configured list;
            // Find returns null when the type has no entry.
            if (_spells.ContainsKey(type))
            {
                return _spells[type].GetBalanceSettings();
            }
            else
            {
                return _spellBalanceSettings.Find(x => x.SpellType == type);
            }
        }

        public void IncreasePoint(float count)
        {
            _currentSpell += count;

            // Together with DecreasePoint's floor, this keeps the pool within 0..100.
            if (_currentSpell > _maxSpell)
                _currentSpell = _maxSpell;
        }

        public void DecreasePoint(float count)
        {
            _currentSpell -= count;

            if (_currentSpell < 0)
                _currentSpell = 0;
        }

        public bool HasUsedSpell()
        {
            // True while no spell has been cast in this level.
            return !_isSpellUsed;
        }

        public bool HasSpells()
        {
            return _spells.Count > 0;
        }

        public bool HasSpell(ESpellType type)
        {
            return _spells.Any(x => x.Key == type);
        }
    }
}
