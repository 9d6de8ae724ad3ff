/*
 * Cancel command for a worker. Execute cancels the worker's task and frees the worker. The command
 * becomes impossible once more than ten seconds of real time have passed since it was created.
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
    public class AdditionalWorkerCancelCommand : CancelCommand
    {
        public class Factory : PlaceholderFactory<IWorker, AdditionalWorkerCancelCommand> { }


        private readonly float _createTime;
        private bool _isPossible = true;

        public AdditionalWorkerCancelCommand(IWorker worker, SignalBus signalBus) : base(worker, signalBus)
        {
            // Taken after the base constructor has already fired CancelCommandCreatedSignal.
            // realtimeSinceStartup is not affected by Time.timeScale.
            _createTime = Time.realtimeSinceStartup;
        }

        public override void Tick()
        {
            if (Time.realtimeSinceStartup - _createTime > TIME_TO_BONUS_SHOW && _isPossible)
            {
                // Cleared before firing, so the CancelTask bonus update goes out at most once per
                // command.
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
            _worker.CancelTask();
            _signalBus.Fire(new WorkerFreeSignal() {Worker = _worker});
        }
    }
}
