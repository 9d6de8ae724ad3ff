/*
 * Applies the Acceleration spell to one worker. Subscribed in the constructor, it passes the
 * spell's value to the worker's speed multiplier when the spell starts and resets the multiplier
 * to 1 when the spell stops. Other spell types are ignored. Dispose removes both subscriptions,
 * and the virtual handlers let subclasses change the reaction.
 */
using Game.Managers.GameManager.Signals;
using Game.Managers.SpellManager;
using Game.Managers.SpellManager.Signals;
using Zenject;

namespace Game.Entities.Worker.Handlers
{
    public class WorkerBonusHandler : System.IDisposable
    {
        protected readonly SignalBus    _signalBus;
        protected readonly WorkerFacade _workerFacade;
        
        [Inject]
        public WorkerBonusHandler(SignalBus signalBus, WorkerFacade workerFacade)
        {
            _signalBus = signalBus;
            _workerFacade = workerFacade;
            _signalBus?.Subscribe<SpellStartedSignal>(OnSpellStarted);
            _signalBus?.Subscribe<SpellStopedSignal>(OnSpellStoped);
        }

        public virtual void OnSpellStarted(SpellStartedSignal signal)
        {
            if(signal.SpellType == ESpellType.Acceleration)
            {
                _workerFacade.SetSpeedMultiplier(signal.Value);
            }
        }

        public virtual void OnSpellStoped(SpellStopedSignal signal)
        {
            if(signal.SpellType == ESpellType.Acceleration)
            {
                // Resets to 1, not to a stored earlier value, so a multiplier set before the spell
                // is not restored.
                _workerFacade.SetSpeedMultiplier(1);
            }
        }

        public virtual void Dispose()
        {
            _signalBus?.Unsubscribe<SpellStartedSignal>(OnSpellStarted);
            _signalBus?.Unsubscribe<SpellStopedSignal>(OnSpellStoped);
        }
    }
}
