/*
 * Worker controller whose exit sequence only makes the animation ignore pause, and which ignores
 * speed multiplier changes.
 */
using Zenject;

namespace Game.Entities.Worker.Villager
{
	public class VillagerController : WorkerController
	{
		public override void StartExitSequence(UnityEngine.GameObject target)
		{
			_workerFacade.WorkerAnimationController.SetIgnorePause(true);
		}

		public override void SetSpeedMultiplier(float multiplier)
		{
			// ignore
		}
	}
}
