/*
 * Cancel command tied to a task. Execute asks TaskManager to cancel the task's target and reports
 * the cancellation to analytics with the current level. The command stops being possible once the
 * task is more than ten real seconds old, counted from the task's create time rather than the
 * command's.
 */
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Systems.AnalyticsSystem;
using UnityEngine;
using Zenject;
#pragma warning disable 618

namespace Game.Systems.CommandSystem
{
    public class HoldCancelCommand : CancelCommand
    {
        /// <summary>
        /// The factory takes the worker and the task, in that order.
        /// </summary>
        public class Factory : PlaceholderFactory<IWorker, Task, HoldCancelCommand> { }

        private Task _currentTask;
        private TaskManager _taskManager;
        private readonly IGameAnalyticsGroup _gameAnalytics;
        private readonly ISaveManager _saveManager;
        private readonly AnalyticsGlobalContext _analyticsGlobalContext;

        private bool _isPossible = true;

        public HoldCancelCommand(IWorker worker, Task task, SignalBus signalBus, TaskManager taskManager, IGameAnalyticsGroup gameAnalytics, ISaveManager saveManager, AnalyticsGlobalContext analyticsGlobalContext) :
            base(worker, signalBus)
        {
            _currentTask = task;
            _taskManager = taskManager;
            _gameAnalytics = gameAnalytics;
            _saveManager = saveManager;
            _analyticsGlobalContext = analyticsGlobalContext;
        }

        public override void Tick()
        {
            if (Time.realtimeSinceStartup - _currentTask.GetCreateTime() > TIME_TO_BONUS_SHOW && _isPossible)
            {
                // Flipped before firing, so the CancelTask bonus update is sent only once.
                _isPossible = false;
                _signalBus.Fire(new UpdateBonusSignal { BonusType = BonusType.CancelTask });
            }
        }

        public override bool IsPossible()
        {
            // _currentTask is still null while the base constructor's signal is being handled, so
            // an IsPossible call from a handler at that point returns true.
            if (_currentTask == null)
                return base.IsPossible();
            return _isPossible;
        }

        public override void Execute()
        {
            _taskManager.TryCancelTask(_currentTask.GetTarget(), true);
            _gameAnalytics.TaskCancelled(_analyticsGlobalContext.GetCurrentLevel());
        }
    }
}
