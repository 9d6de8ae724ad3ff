/*
 * Under the hammer bonus, cancels this object's task, steps through its states until the last, and
 * then reports a synthetic sync task with no resources as finished.
 */
using Game.Entities.Interactable.Interfaces;

namespace Game.Entities.Interactable
{
	public class PiranhaHole : ForwardStateController
	{
		public override void ApplyHammerBonus(float multiplier)
		{
			_taskManager.TryCancelTask(this, true);
			
			// The loop ends only because OnInteractionFinished moves the state forward each time.
			while (!IsLastState())
			{
				(CurrentState as IHammerBonusProvider)?.ApplyHammerBonus(multiplier);
				OnInteractionFinished((int)multiplier);
			}
			_taskManager.SetTaskStatus(new Managers.TaskManager.Task(this, new ResourceStack[0], 0f, false, Managers.TaskManager.ETaskType.Sync), Managers.TaskManager.ETaskStatus.Finished);
		}
	}
}
