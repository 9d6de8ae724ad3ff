/*
 * Sends a cloud worker home by queuing a teleport to the position its provider building gives.
 * This is followed by a function task that makes the building take the worker in. Movement toward
 * a task's target is queued as a drag-and-drop task using the facade's speed, the current
 * multiplier and the epsilon.
 */
using Game.Managers.TaskManager;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.AISystem.Tasks;
using UnityEngine;
using Zenject;
using Task = Game.Managers.TaskManager.Task;

namespace Game.Entities.Worker.Cloud
{
	public class CloudController : WorkerController
	{
		[Inject]
		private readonly AITeleportToPositionTask.Factory _aiTeleportToPositionTaskFactory = null;

		[Inject]
		private readonly AIDragAndDropTask.Factory _aiDragAndDropTaskFactory = null;

		public override void GoHomeTask(float delay)
		{
			_aiController.PushTask(_aiTeleportToPositionTaskFactory.Create(_workerFacade.WorkerProviderBuilding.GetWorkerPosition(_workerFacade)));
			_aiController.PushTask(_aiFunctionTaskFactory.Create((IAIFacade facade) =>
			{
				_workerFacade.WorkerProviderBuilding.WorkerEnter(_workerFacade);
			}));
		}

		protected override void CustomMovementAITask(Task task)
		{
			_aiController.PushTask(_aiDragAndDropTaskFactory.Create(_workerFacade, task.GetTarget().GetGameObject().transform.position, _workerFacade.GetSpeed(),
				_multiplier,
				_workerFacade.GetEpsilon()));
		}
	}
}
