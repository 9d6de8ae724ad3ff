/*
 * Cancel command that cancels a task through TaskManager and logs the cancellation with the
 * current level. Unlike the hold variant it has no timer and depends only on the task's own cancel
 * flag.
 */
using Game.Managers.GameManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Systems.AnalyticsSystem;
using Zenject;
#pragma warning disable 618

namespace Game.Systems.CommandSystem
{
	public class TaskCancelCommand : CancelCommand
	{
		public class Factory : PlaceholderFactory<IWorker, Task, TaskCancelCommand> { }
		
		private Task _currentTask;
		private TaskManager _taskManager;
		private readonly IGameAnalyticsGroup _gameAnalytics;
		private readonly ISaveManager _saveManager;
		private readonly AnalyticsGlobalContext _analyticsGlobalContext;

		public TaskCancelCommand(IWorker worker, Task task, SignalBus signalBus, TaskManager taskManager, IGameAnalyticsGroup gameAnalytics, ISaveManager saveManager, AnalyticsGlobalContext analyticsGlobalContext) : base(
			worker, signalBus)
		{
			_currentTask = task;
			_taskManager = taskManager;
			_gameAnalytics = gameAnalytics;
			_saveManager = saveManager;
			_analyticsGlobalContext = analyticsGlobalContext;
		}

		public override bool IsPossible()
		{
			// True unless the task reports IsIgnoreCancel. A null task, as seen while the base
			// constructor's signal is handled, counts as possible.
			return _currentTask?.IsIgnoreCancel() != true;
		}

		public override void Execute()
		{
			_taskManager.TryCancelTask(_currentTask.GetTarget(),true);
			_gameAnalytics.TaskCancelled(_analyticsGlobalContext.GetCurrentLevel());
		}
	}
}
