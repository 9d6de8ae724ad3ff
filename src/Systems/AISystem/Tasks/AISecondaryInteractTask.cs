/*
 * Runs a timed interaction whose countdown speed follows the task's total multiplier. Start reads
 * the multiplier, listens for speed updates and plays the working animation facing the target.
 * Tick drains the timeout scaled by that multiplier, and Stop removes the listener and returns the
 * worker to standing. LastTime converts what remains into real seconds at the current speed.
 */
using System.Threading.Tasks;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker.Signals;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using Task = Game.Managers.TaskManager.Task;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
	public class AISecondaryInteractTask : AITask
	{
		readonly float _interactionType;
		
		readonly IInteractableTarget _target;
		readonly IAIFacade _facade;
		readonly Task _task;
		
		/// <summary>
		/// Starts at 1, so LastTime called before Start reports the raw timeout.
		/// </summary>
		float _multiplier;
		
		float _timeout;

		/// <summary>
		/// Injected into a field. The null checks on Subscribe and Unsubscribe let the task run
		/// without a bus, and in that case the multiplier keeps its Start value.
		/// </summary>
		[Inject]
		SignalBus _signalBus;
		
		public AISecondaryInteractTask(float timeout, float interactionType, IInteractableTarget target, IAIFacade facade, Task task)
		{
			this._timeout = timeout;
			this._interactionType = interactionType;
			this._target = target;
			this._multiplier = 1f;
			this._facade = facade;
			this._task = task;
		}

		public override void Start(IAIFacade aiFacade)
		{
			this._multiplier = this._task.GetTotalMultiplier();
			
			this._signalBus?.Subscribe<SpeedInteractUpdatedSignal>(this.OnSpeedInteractUpdated);
			
			base.Start(aiFacade);

			aiFacade.GetAnimationController().SetDirection(this._target.GetGameObject().transform.position - aiFacade.GetViewController().GetPosition());
			
			aiFacade.GetAnimationController().SetState(EAIAnimationState.Working);
			aiFacade.GetAnimationController().SetInteractAnimation(this._interactionType);
		}

		public override bool Tick(IAIFacade aiFacade)
		{
			// With a timeout of 6 and a multiplier of 2, a 0.5 s frame removes 1, so the task
			// finishes after 3 real seconds.
			this._timeout -= Time.deltaTime * this._multiplier;
			
			return this._timeout < 0;
		}

		public override void Stop(IAIFacade aiFacade)
		{
			this._signalBus?.Unsubscribe<SpeedInteractUpdatedSignal>(this.OnSpeedInteractUpdated);
			
			base.Stop(aiFacade);

			aiFacade.GetAnimationController().SetState(EAIAnimationState.Staying);
		}

		public override float LastTime()
		{
			// Gives the remaining time in real seconds: a timeout of 6 at multiplier 2 gives 3. A
			// zero multiplier gives infinity for a positive timeout.
			return this._timeout / this._multiplier;
		}

		public void OnSpeedInteractUpdated(SpeedInteractUpdatedSignal signal)
		{
			this._multiplier = this._task.GetTotalMultiplier();
		}

		public class Factory : PlaceholderFactory<
			float, 
			float, 
			IInteractableTarget, 
			IAIFacade,
			Task,
			AISecondaryInteractTask>
		{
		}
	}
}
