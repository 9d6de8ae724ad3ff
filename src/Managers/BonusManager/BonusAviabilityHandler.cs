/*
 * Caches a yes/no availability flag per BonusType and recomputes it whenever game events could
 * change it. Worker, task, resource, path and bonus-count signals recheck every type;
 * UpdateBonusSignal and StopBonusSignal recheck only the named type; game-state changes recheck
 * all types when entering Gameplay or leaving BoosterApplying. The hammer is available when at
 * least one interactable StateController has a path and accepts the bonus. If none does, the
 * handler also cancels the hammer. Cancel-task availability comes from ICancelAviability, and
 * IsAviabilityBonus only reads the cached flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Interactable;
using Game.Managers.BonusManager.Signals;
using Game.Managers.CancelManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InteractableManager;
using Game.Managers.PathFinding.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager.Signals;
using Game.Managers.WorkerManager.Signals;
using Zenject;
using BonusType = Game.Managers.BonusManager.Interfaces.BonusType;

namespace Game.Managers.BonusManager
{
    public class BonusAviabilityHandler : IDisposable
    {
        private readonly InteractableManager.InteractableManager _interactableManager;
        private readonly TaskManager.TaskManager _taskManager;
        private readonly SignalBus _signalBus;
        private readonly ICancelAviability _cancelAviability;

        /// <summary>
        /// Seeded with false for every enum value in the constructor, so IsAviabilityBonus works
        /// for any type before the first check, and types with no rule below stay false.
        /// </summary>
        private readonly Dictionary<BonusType, bool> _aviabilityBonus = new Dictionary<BonusType, bool>();

        public BonusAviabilityHandler(InteractableManager.InteractableManager interactableManager,
            TaskManager.TaskManager taskManager, SignalBus signalBus, ICancelAviability cancelAviability)
        {
            _cancelAviability = cancelAviability;
            _interactableManager = interactableManager;
            _taskManager = taskManager;
            _signalBus = signalBus;
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Subscribe<UpdateBonusSignal>(OnBonusUpdated);
            _signalBus?.Subscribe<StopBonusSignal>(OnBonusStoped);

            // These signals carry nothing needed here; any of them can change worker paths, tasks
            // or counts, so all types are rechecked.
            _signalBus?.Subscribe<WorkerBusySignal>(CheckAll);
            _signalBus?.Subscribe<WorkerFreeSignal>(CheckAll);
            _signalBus?.Subscribe<TaskCreatedSignal>(CheckAll);
            _signalBus?.Subscribe<TaskRemovedSignal>(CheckAll);
            _signalBus?.Subscribe<ResourceChangedSignal>(CheckAll);
            _signalBus?.Subscribe<PathChangedSignal>(CheckAll);
            _signalBus?.Subscribe<BonusCountChangedSignal>(CheckAll);
            
            foreach (var bonusType in (BonusType[]) Enum.GetValues(typeof(BonusType)))
            {
                _aviabilityBonus.Add(bonusType, false);
            }
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Unsubscribe<UpdateBonusSignal>(OnBonusUpdated);
            _signalBus?.Unsubscribe<StopBonusSignal>(OnBonusStoped);

            _signalBus?.Unsubscribe<WorkerBusySignal>(CheckAll);
            _signalBus?.Unsubscribe<WorkerFreeSignal>(CheckAll);
            _signalBus?.Unsubscribe<TaskCreatedSignal>(CheckAll);
            _signalBus?.Unsubscribe<TaskRemovedSignal>(CheckAll);
            _signalBus?.Unsubscribe<ResourceChangedSignal>(CheckAll);
            _signalBus?.Unsubscribe<PathChangedSignal>(CheckAll);
            _signalBus?.Unsubscribe<BonusCountChangedSignal>(CheckAll);
        }

        public void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Rechecks on entering Gameplay, and also on any exit from BoosterApplying, whatever
            // the new state is.
            if (signal.NewGameState == GameState.Gameplay || signal.OldGameState == GameState.BoosterApplying)
            {
                CheckAll();
            }
        }

        private void CheckAll()
        {
            // Iterates over a copy of the keys because each check writes into the same dictionary.
            var bonuses = _aviabilityBonus.Keys.ToArray();
            for (int i = 0; i < bonuses.Length; i++)
            {
                CheckAviabilityBonus(bonuses[i]);
            }
        }

        public void OnBonusUpdated(UpdateBonusSignal bonusSignal)
        {
            CheckAviabilityBonus(bonusSignal.BonusType);
        }

        public void OnBonusStoped(StopBonusSignal bonusSignal)
        {
            CheckAviabilityBonus(bonusSignal.BonusType);
        }

        public bool IsAviabilityBonus(BonusType type)
        {
            return _aviabilityBonus[type];
        }

        private void CheckAviabilityBonus(BonusType type)
        {
            if (type == BonusType.MultifunctionalHammer)
            {
                var tmpWorkers = _interactableManager.GetInteractableTargets().OfType<StateController>()
                    .Where(x => x.IsPathAvailable() && x.IsAvailableBonus()).ToArray();
                // True when at least one StateController qualifies; the array only serves this
                // count.
                _aviabilityBonus[type] = tmpWorkers.Length != 0;
                if (tmpWorkers.Length == 0)
                {
                    // Fired on every failing check, even when no hammer is active; Bonus.Stop
                    // ignores it then because the state is not Start. Bonus.Cancel calls Stop
                    // directly without firing StopBonusSignal, so this does not loop back into
                    // OnBonusStoped.
                    _signalBus?.Fire(new CancelBonusSignal {BonusType = type});
                }
                return;
            }

            if (type == BonusType.CancelTask)
            {
                // Any other type keeps the value it already had.
                _aviabilityBonus[type] = _cancelAviability.IsAviability();
            }
        }
    }
}
