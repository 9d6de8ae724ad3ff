/*
 * A secondary interaction for a hungry worker. It runs the base timed interaction unchanged and,
 * when stopped, also finishes the interaction on the hungry provider itself.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker.Interfaces;
using Game.Systems.AISystem.Interfaces;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
	public class AISecondaryInteractHungryTask : AISecondaryInteractTask
	{
		readonly IHungryProvider _provider;

		public AISecondaryInteractHungryTask(IHungryProvider provider, float timeout, float interactionType,
			IInteractableTarget target, IAIFacade facade, Managers.TaskManager.Task task)
			: base(timeout, interactionType, target, facade, task)
		{
			this._provider = provider;
		}
		
		public override void Stop(IAIFacade aiFacade)
		{
			// After the base stop, the provider is finished as an interaction only if it also
			// implements IInteractableTarget. Otherwise the cast yields null and nothing more
			// happens.
			base.Stop(aiFacade);
			(this._provider as IInteractableTarget)?.OnInteractionFinished(1);
		}

		public new class Factory : PlaceholderFactory<
			IHungryProvider,
			float,
			float,
			IInteractableTarget,
			IAIFacade,
			Managers.TaskManager.Task,
			AISecondaryInteractHungryTask>
		{
		}
	}
}
