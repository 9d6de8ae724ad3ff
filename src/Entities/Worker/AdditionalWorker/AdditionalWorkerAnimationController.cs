/*
 * On each Tick while walking, turns the additional worker's view toward the movement vector from
 * the worker movement controller. While staying, it faces the view down, and in other states the
 * facing is unchanged. All dependencies go straight to the base controller.
 */
using Game.Entities.Worker.Interfaces;
using Game.Managers.GameManager;
using Game.Systems.AISystem;
using Game.Systems.AISystem.Enums;
using UnityEngine;
using UnityEngine.Rendering;
using Zenject;

namespace Game.Entities.Worker.AdditionalWorker
{
	public class AdditionalWorkerAnimationController : WorkerAnimationController
	{
		[Inject]
		public AdditionalWorkerAnimationController(WorkerMovementController workerMovementController, Animator[] animators, WorkerAnimatorEventListener animatorEventListener, SignalBus signalBus, WorkerModel workerModel) : base(workerMovementController, animators, animatorEventListener, signalBus, workerModel) { }

		public override void Tick()
		{
			switch (_currentState)
			{
				case EAIAnimationState.Walking:
					var dir = _workerMovementController.GetMoveVector();
					SetDirection(dir);
					break;
				case EAIAnimationState.Staying:
					_workerFacade.GetViewController().SetDirection(eDirection.Bottom);
					break;
				default:
					break;
			}
		}
	}
}
