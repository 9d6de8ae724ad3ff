/*
 * Drives a worker through pressing a button on an interactable. Start tells the target the
 * interaction has begun, turns the worker toward it and plays the working animation. Tick polls
 * the producing provider. Stop sets the worker back to standing, marks the provider empty and
 * closes the interaction on the target.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
	public class AIPressingButtonTask : AITask
	{
		readonly IProducingProvider _producingProvider;

		readonly IInteractableTarget _target;

		public AIPressingButtonTask(IProducingProvider provider, IInteractableTarget target)
		{
			this._producingProvider = provider;
			this._target = target;
		}

		public override void Start(IAIFacade aiFacade)
		{
			base.Start(aiFacade);

			this._target.OnInteractionStarted();

			// The direction is the vector from the worker's view position to the target. For
			// example, a target at (5,2) and a worker at (3,2) give (2,0).
			aiFacade.GetAnimationController().SetDirection(this._target.GetGameObject().transform.position - aiFacade.GetViewController().GetPosition());
			aiFacade.GetAnimationController().SetState(EAIAnimationState.Working);
			aiFacade.GetAnimationController().SetInteractAnimation(5f);
		}

		public override bool Tick(IAIFacade aiFacade)
		{
			// Returns true as soon as the provider reports empty.
			return this._producingProvider.IsEmpty();
		}

		public override void Stop(IAIFacade aiFacade)
		{
			base.Stop(aiFacade);

			aiFacade.GetAnimationController().SetState(EAIAnimationState.Staying);
			// SetEmpty runs before OnInteractionFinished, so the provider is already reset when
			// the target hears that the interaction ended.
			this._producingProvider.SetEmpty();
			
			this._target.OnInteractionFinished(1);
		}

		public class Factory : PlaceholderFactory<IProducingProvider, IInteractableTarget, AIPressingButtonTask>
		{
		}
	}
}
