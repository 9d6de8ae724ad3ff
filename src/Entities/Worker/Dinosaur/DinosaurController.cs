/*
 * Sends a dinosaur worker home: GoHomeTask pushes onto its AI controller a timeout of the given
 * delay, a move to the position its provider building gives this worker, and a function task that
 * makes that building take the worker in.
 */
using UnityEngine;
using Zenject;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.AISystem.Tasks;
using Game.Managers.WorkerManager;
using Game.Managers.PathFinding;
using Game.Systems.AISystem;
using JetBrains.Annotations;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Enums;
using Game.Entities.Worker.Interfaces;
using Game.Managers.TaskManager.Signals;
using Sirenix.Utilities;

namespace Game.Entities.Worker.Dinosaur
{
	public class DinosaurController : WorkerController
	{
		public override void GoHomeTask(float delay)
		{
            _aiController.PushTask(this._aiTimeoutTaskFactory.Create(delay));
			_aiController.PushTask(this._aiMoveToPositionTaskFactory.Create(this._workerFacade.WorkerProviderBuilding.GetWorkerPosition(_workerFacade), 0f, false));
			_aiController.PushTask(this._aiFunctionTaskFactory.Create(delegate (IAIFacade facade)
			{
				_workerFacade.WorkerProviderBuilding.WorkerEnter(_workerFacade);
				return;
			}));
		}
	}
}
