/*
 * Runs one timed spell as a two-state machine. Apply moves it to Started, which loads the duration
 * from its balance settings and fires SpellStartedSignal. Each Tick comes from the owning manager
 * and counts that duration down by frame time. When the duration reaches zero the spell moves back
 * to Stoped and fires SpellStopedSignal. The level settings supply the type the spell is keyed by,
 * and the balance settings supply its duration and value.
 */
using Zenject;

namespace Game.Managers.SpellManager
{
    public class Spell
    {
        private readonly SignalBus _signalBus;
        private readonly SpellBalanceSettings _balanceSettings;
        private readonly SpellLevelSettings _levelSettings;
        
        private enum EState
        {
            Started,
            Stoped
        }
        
        /// <summary>
        /// Starts at -1 and holds it until the first start. ChangeState overwrites it before any
        /// countdown, so this initial value is never read while Started.
        /// </summary>
        private float _timeout = -1;
        private EState _state = EState.Stoped;

        public Spell(SpellBalanceSettings balanceSettings, SpellLevelSettings levelSettings, SignalBus signalBus) 
        {
            _signalBus = signalBus;
            _balanceSettings = balanceSettings;
            _levelSettings = levelSettings;
        }

        public void Tick()
        {
            if (_state == EState.Stoped)
            {
                return;
            }

            // The stop lands on the first Tick after the timer reaches zero or below. With Time 2
            // and 0.5s frames, four ticks bring it to 0 and the fifth fires the stop.
            if (_timeout > 0)
            {
                _timeout -= UnityEngine.Time.deltaTime;
            }
            else
            {
                ChangeState(EState.Stoped);
            }
        }

        public SpellBalanceSettings GetBalanceSettings()
        {
            return _balanceSettings;
        }
        
        public SpellLevelSettings GetLevelSettings()
        {
            return _levelSettings;
        }

        public ESpellType GetSpellType()
        {
            return _levelSettings.SpellType;
        }
        
        public void Apply()
        {
            ChangeState(EState.Started);
        }

        /// <summary>
        /// Repeated transitions are ignored, so Apply on a running spell neither restarts the timer
        /// nor fires a second start signal.
        /// </summary>
        private void ChangeState(EState newState)
        {
            if (_state == newState)
            {
                return;
            }

            _state = newState;

            switch (_state)
            {
                case EState.Started:
                {
                    // Time is read again on each start, so every cast gets the full duration.
                    _timeout = GetBalanceSettings().Time;
                    _signalBus.Fire(new Signals.SpellStartedSignal()
                    {
                        SpellType = GetBalanceSettings().SpellType,
                        Value = GetBalanceSettings().FloatValue0
                    });

                    UnityEngine.Debug.Log($"{_state} {GetSpellType()}");
                    break;
                }
                case EState.Stoped:
                {
                    _signalBus.Fire(new Signals.SpellStopedSignal()
                    {
                        SpellType = GetBalanceSettings().SpellType,
                    });
                    
                    UnityEngine.Debug.Log($"{_state} {GetSpellType()}");
                    break;
                }
            }
        }

        /// <summary>
        /// Zenject factory through which SpellManager creates one Spell per spell type on the
        /// level.
        /// </summary>
        public class Factory : PlaceholderFactory<SpellBalanceSettings, SpellLevelSettings, Spell>
        {
        }
    }
}
