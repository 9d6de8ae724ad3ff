/*
 * A ResourceBuilding whose interactions are handled by the current state and advance only until
 * the last state. Interactivity comes from that state, and UpdateState only clamps MaximumState.
 */
using Game.Entities.Interactable.Interfaces;

namespace Game.Entities.Interactable
{
	public class ResourceBuildingWithWorker : ResourceBuilding
	{
		public override void OnInteractionFinished(int multiplier = 1)
		{
			(CurrentState as IInteractableTarget)?.OnInteractionFinished(multiplier);
			if (!IsLastState())
			{
				NextState();
			}
		}

		/// <summary>
		/// Unlike the base, this sets no Interactable flags on the states.
		/// </summary>
		public override void UpdateState()
		{
			if (MaximumState == 0 || MaximumState >= States.Length)
			{
				MaximumState = States.Length - 1;
			}
		}
		
		public override bool IsInteractable()
		{
			return (CurrentState as IInteractableTarget)?.IsInteractable() == true;
		}
	}
}
