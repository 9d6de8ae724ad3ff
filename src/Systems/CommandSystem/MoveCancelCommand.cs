/*
 * Behaves like the additional-worker cancel command. Cancelling frees the worker. Once more than
 * ten real seconds have passed since creation, the command becomes impossible and sends a single
 * CancelTask bonus update.
 */
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Managers.WorkerManager.Signals;
using UnityEngine;
using Zenject;
#pragma warning disable 618

namespace Game.Systems.CommandSystem
{
    public class MoveCancelCommand : CancelCommand
    {
        public class Factory : PlaceholderFactory<IWorker, MoveCancelCommand> { }


        private readonly float _createTime;
        private bool _isPossible = true;

        public MoveCancelCommand(IWorker worker, SignalBus signalBus) : base(worker, signalBus)
        {
            _createTime = Time.realtimeSinceStartup;
        }

        public override void Tick()
        {
            if (Time.realtimeSinceStartup - _createTime > TIME_TO_BONUS_SHOW && _isPossible)
            {
                _isPossible = false;
                _signalBus.Fire(new UpdateBonusSignal { BonusType = BonusType.CancelTask});
            }
        }

        public override bool IsPossible()
        {
            return _isPossible;
        }

        public override void Execute()
        {
            // The task is cancelled first, and only then is the worker announced as free, the same
            // order as in the other worker commands.
            _worker.CancelTask();
            _signalBus.Fire(new WorkerFreeSignal() {Worker = _worker});
        }
    }
}
