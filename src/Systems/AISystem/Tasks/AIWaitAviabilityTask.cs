/*
 * Holds a worker until the state controller leaves its pre-last state. Start and Stop only call
 * the base methods.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Systems.AISystem.Interfaces;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
	public class AIWaitAviabilityTask : AITask
	{
		IStateController _target;

		public AIWaitAviabilityTask(IStateController target)
		{
			this._target = target;
		}
		
		public override void Start(IAIFacade aiFacade)
		{
			base.Start(aiFacade);
		}
		
		public override bool Tick(IAIFacade aiFacade)
		{
			// Returns true whenever the target is not in its pre-last state, including on the very
			// first tick.
			return !this._target.IsPreLastState();
		}

		public override void Stop(IAIFacade aiFacade)
		{
			base.Stop(aiFacade);
		}

		public new class Factory : PlaceholderFactory<IStateController, AIWaitAviabilityTask>
		{
		}
	}
}
