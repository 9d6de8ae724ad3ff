/*
 * On entering, an additional worker runs the base entry, then hides its view and disables its
 * collider if it has one.
 */
using Game.Entities.Interactable;

namespace Game.Entities.Worker.AdditionalWorker
{
	public class AdditionalWorkerFacade : WorkerFacade
	{

		public override void WorkerEnter()
		{
			base.WorkerEnter();

			WorkerView.SetVisibility(false);

			if (_collider2D != null) _collider2D.enabled = false;
		}
	}
}
