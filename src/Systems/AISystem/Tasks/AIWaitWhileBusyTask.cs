/*
 * Hides a worker at an interactable while it produces. The target is told the interaction started,
 * and the view stays hidden until the producing provider reports empty. On stop, the provider is
 * reset, the worker is shown again and the interaction is finished.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
	public class AIWaitWhileBusyTask : AITask
	{
		readonly IProducingProvider _producingProvider;

		readonly IInteractableTarget _target;

		public AIWaitWhileBusyTask(IProducingProvider provider, IInteractableTarget target)
		{
			this._producingProvider = provider;
			this._target = target;
		}
		
		public override void Start(IAIFacade aiFacade)
		{
			base.Start(aiFacade);
			
			this._target.OnInteractionStarted();
			aiFacade.GetViewController().SetVisibility(false);
		}
		
		public override bool Tick(IAIFacade aiFacade)
		{
			return this._producingProvider.IsEmpty();
		}

		public override void Stop(IAIFacade aiFacade)
		{
			base.Stop(aiFacade);
			
			// Uses the same order as the button task: the provider is reset before the view is
			// shown and the interaction is closed.
			this._producingProvider.SetEmpty();
			aiFacade.GetViewController().SetVisibility(true);
			
			this._target.OnInteractionFinished(1);
		}

		public class Factory : PlaceholderFactory<IProducingProvider, AIWaitWhileBusyTask>
		{
		}
	}
}
