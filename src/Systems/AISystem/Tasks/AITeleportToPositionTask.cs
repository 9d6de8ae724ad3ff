/*
 * When the task stops, it moves a worker instantly to a 2D point while keeping its depth, then
 * resets movement and shows the worker standing.
 */
using Game.Entities.Worker;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
	public class AITeleportToPositionTask : AITask
	{
		protected readonly Vector2 _target;

		public AITeleportToPositionTask(Vector2 target)
		{
			this._target = target;
		}

		public override void Stop(IAIFacade aiFacade)
		{
			base.Stop(aiFacade);

			// The facade must be a WorkerFacade, or the cast throws. A target of (3,4) with a
			// current z of -1 puts the object at (3,4,-1).
			Vector3 originalPosition = ((WorkerFacade)aiFacade).GetGameObject().transform.position;
			((WorkerFacade)aiFacade).GetGameObject().transform.position =  (Vector3)this._target + originalPosition.z * Vector3.forward;
			aiFacade.GetMovementController().Reset();
			aiFacade.GetAnimationController().SetState(EAIAnimationState.Staying);
		}

		public class Factory : PlaceholderFactory<
			Vector2,
			AITeleportToPositionTask>
		{
		}
	}
}
