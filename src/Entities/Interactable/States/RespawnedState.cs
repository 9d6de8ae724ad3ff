/*
 * Hides the renderer on entering and keeps the outline suppressed until Spawn shows the object
 * again and fires a state-changed signal. IsAlive always reports true.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.Signals;
using Zenject;


namespace Game.Entities.Interactable.States
{
	public class RespawnedState : BaseState, ISpawnProvider
	{
		private bool _isHiddenOutline = true;

		public override void Enter()
		{
			base.Enter();
			_renderer.enabled = false;
		}

		public void Spawn()
		{
			_isHiddenOutline = false;
			_renderer.enabled = true;
			_signalBus.Fire<StateChangedSignal>( new StateChangedSignal());
		}

		public override bool IsShowingOutline()
		{
			return base.IsShowingOutline() && !_isHiddenOutline;
		}
		
		public bool IsAlive()
		{
			return true;
		}
	}
}
