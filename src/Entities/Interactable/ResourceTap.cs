/*
 * A tap-to-collect resource point that advances one state per finished interaction. Spawn details
 * go to the current state when it is a ResourceTapState or an ISpawnProvider. It subscribes to
 * game state changes and finishes itself on victory.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Managers.GameManager;
using UnityEngine;

namespace Game.Entities.Interactable
{
	public class ResourceTap : StateController, ISpawnProvider
	{
		public override void Initialize()
		{
			base.Initialize();
			_signalBus.Subscribe<Managers.GameManager.Signals.GameStateChangedSignal>(OnGameStateChanged);
		}

		/// <summary>
		/// Left empty, so spawning has no effect here.
		/// </summary>
		public void Spawn()
		{
		}

		public bool IsAlive()
		{
			return _isAlive;
		}

		public Vector3 GetPosition()
		{
			// Falls back to this object's own position when the current state gives none.
			return (CurrentState as ISpawnProvider)?.GetPosition() ?? transform.position;
		}

		public override void OnInteractionFinished(int m = 1)
		{
			base.OnInteractionFinished(m);
			NextState();
		}

		public void SetResourceStack(ResourceStack[] stack)
		{
			(CurrentState as ResourceTapState)?.SetResourceStack(stack);
		}

		public void SetOverrideIcon(Sprite overrideIcon)
		{
			(CurrentState as ResourceTapState)?.SetOverrideIcon(overrideIcon);
		}
		
		private void OnGameStateChanged(Managers.GameManager.Signals.GameStateChangedSignal signal)
        {
            if (signal.NewGameState == GameState.Victory)
            {
	            // On victory the tap finishes and advances without being tapped.
	            OnInteractionFinished();
            }
        }
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Pairs with the subscription in Initialize, so the destroyed object stops getting
			// signals.
			_signalBus.Unsubscribe<Managers.GameManager.Signals.GameStateChangedSignal>(OnGameStateChanged);
		}
	}
}
