/*
 * Holds a worker at a multi-worker task until every assigned worker has arrived and is ready. If
 * the target cannot be reached, it sends the workers home.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Systems.AISystem.Interfaces;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
	public class AIWaitForOtherWorkers : AITask
	{
		readonly Task _task;
		
		[Inject]
		TaskManager _taskManager;
		
		public AIWaitForOtherWorkers(Task task)
		{
			this._task = task;
		}
		
		public override void Start(IAIFacade aiFacade)
		{
			base.Start(aiFacade);

			// Marks this worker ready. A facade that is not an IWorker is passed in as null.
			this._task.SetWorkerReady(aiFacade as IWorker);
		}

		public override bool Tick(IAIFacade aiFacade)
		{
			// If no path to the target is available and the target's worker count differs from the
			// assigned count, each assigned WorkerFacade is teleported home and the task keeps
			// waiting.
			if(!this._taskManager.CheckPathAvailable(this._task.GetTarget()) && this._task.GetTarget().GetWorkerCount() != this._task.GetAssignedWorkersCount())
			{
				foreach(IWorker worker in this._task.GetAssignedWorkers())
                {
					(worker as WorkerFacade)?.WorkerController.TeleportationToHome(true);
                }

				return false;
			}
			
			// Otherwise the task finishes only when the counts match and the task reports that all
			// workers are ready.
			return this._task.GetTarget().GetWorkerCount() == this._task.GetAssignedWorkersCount() && this._task.IsAllWorkersReady();
		}

		public class Factory : PlaceholderFactory<Task, AIWaitForOtherWorkers>
		{
		}
	}
}
