/*
 * Hides the worker inside an interactable for as long as the task runs. On stop, it runs a
 * supplied callback, then shows the worker again and finishes the interaction.
 */
using System;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.WorkerManager;
using Game.Systems.AISystem.Interfaces;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
	public class AIWaitAndFunction : AITask
	{
		readonly IInteractableTarget _target;
		
		readonly Action<IAIFacade> _endAction;

		public AIWaitAndFunction(Action<IAIFacade> endAction, IInteractableTarget target)
		{
			this._endAction = endAction;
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
			// Never returns true, so the task lasts until Stop is called from outside.
			return false;
		}

		public override void Stop(IAIFacade aiFacade)
		{
			base.Stop(aiFacade);
			
			// The callback runs while the worker is still hidden and before the target is told
			// that the interaction ended.
			this._endAction(aiFacade);
			aiFacade.GetViewController().SetVisibility(true);
			
			this._target.OnInteractionFinished(1);
		}

		public new class Factory : PlaceholderFactory<Action<IAIFacade>, AIWaitAndFunction>
		{
		}
	}
}
