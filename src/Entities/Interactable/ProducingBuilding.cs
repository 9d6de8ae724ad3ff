/*
 * A ResourceBuilding that finishes interactions through the current state and a signal and
 * advances only until its last state. Interactivity comes from the current state, and UpdateState
 * marks every state interactable.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.Signals;
using Game.Managers.PathFinding.Interfaces;

namespace Game.Entities.Interactable
{
	public class ProducingBuilding : ResourceBuilding
	{
		/// <summary>
		/// Base is not called, so ResourceBuilding's unconditional NextState is skipped.
		/// </summary>
		public override void OnInteractionFinished(int multiplier = 1)
		{
			(CurrentState as IInteractableTarget)?.OnInteractionFinished(multiplier);
			_signalBus?.Fire(new InteractionFinishedSignal());
			if (!IsLastState())
			{
				NextState();
			}
		}

		public override bool IsInteractable()
		{
			return (CurrentState as IInteractableTarget)?.IsInteractable() == true;
		}

		public override void UpdateState()
		{
			base.UpdateState();
			// Overrides the base marking, which made only states below MaximumState interactable.
			for (var i = 0; i < States.Length; i++)
			{
				(States[i] as States.BaseState).Interactable = true;
			}
		}
	}
}
