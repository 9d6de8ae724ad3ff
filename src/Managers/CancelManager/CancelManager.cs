/*
 * Keeps a list of cancel commands announced by CancelCommandCreatedSignal and runs the CancelTask
 * bonus against it. Commands are ticked every frame, and a command is dropped when its worker
 * becomes free. Each add or drop fires UpdateBonusSignal so the bonus can refresh. Starting the
 * bonus pops commands from the newest end until one is possible, executes it, and fires
 * StopBonusSignal. Subscriptions are made in the constructor and removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.WorkerManager;
using Game.Managers.WorkerManager.Signals;
using Game.Systems.CommandSystem;
using Zenject;

namespace Game.Managers.CancelManager
{
    public class CancelManager : IDisposable, ITickable, ICancelAviability
    {
        private readonly SignalBus _signalBus;

        public CancelManager(SignalBus signalBus)
        {
            _signalBus = signalBus;
            
            _signalBus.Subscribe<CancelCommandCreatedSignal>(OnCancelCommandCreated);
            _signalBus.Subscribe<WorkerFreeSignal>(OnWorkerFree);
            _signalBus.Subscribe<StartBonusSignal>(OnStartBonus);
        }

        public void Tick()
        {
            _stackCommands.ForEach(x => x.Tick());
        }

        public bool IsAviability()
        {
            // An empty list makes the bonus unavailable. Otherwise it is available if at least one
            // command reports IsPossible.
            if (_stackCommands.Count <= 0) return false;
            
            return _stackCommands.Any(x => x.IsPossible());                  
        }

        public void OnCancelCommandCreated(CancelCommandCreatedSignal signal)
        {
            _stackCommands.Add(signal.CancelCommand);
            _signalBus.Fire(new UpdateBonusSignal()
            {
                BonusType = BonusType.CancelTask
            });
        }

        public void OnWorkerFree(WorkerFreeSignal signal)
        {
            // Only the first command matching the worker is removed. If several commands share a
            // worker, the others stay.
            var command = _stackCommands.Find(x => x.GetWorker() == signal.Worker);
            if (command == null) return;

            var removeResult = _stackCommands.Remove(command);
            if (removeResult == true)
            {
                _signalBus.Fire(new UpdateBonusSignal()
                {
                    BonusType = BonusType.CancelTask
                });
            }
        }

        public void OnStartBonus(StartBonusSignal signal)
        {
            if (signal.BonusType == BonusType.CancelTask)
            {
                while (_stackCommands.Count > 0)
                {
                    // Impossible commands popped on the way are discarded, not put back. For
                    // example, with [A, B, C], C impossible and B possible, B executes and [A]
                    // remains.
                    var lastCommand = _stackCommands.Last();
                    _stackCommands.Remove(lastCommand);

                    if (lastCommand.IsPossible() == true)
                    {
                        lastCommand.Execute();
                        break;
                    }
                }

                // Fires even when no command was executed, including on an empty list.
                _signalBus.Fire(new StopBonusSignal()
                {
                    BonusType = BonusType.CancelTask
                });
            }
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<CancelCommandCreatedSignal>(OnCancelCommandCreated);
            _signalBus.Unsubscribe<WorkerFreeSignal>(OnWorkerFree);
            _signalBus.Unsubscribe<StartBonusSignal>(OnStartBonus);
        }

        /// <summary>
        /// Used as a stack with the newest command at the end.
        /// </summary>
        private readonly List<CancelCommand> _stackCommands = new List<CancelCommand>();
    }
}
