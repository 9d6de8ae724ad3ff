/*
 * A resource building with upgrade levels. It registers with BuildingManager, clamps MaximumState
 * and marks the states below it interactable, and on initialization hides every state object
 * except the current one. Each finished interaction advances one state. The UpgradeBuildings
 * booster does the same unless the building is at its last state. Resource queries go to the
 * current state when it is a ResourceProviderState.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.BuildingManager;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.GameManager;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable
{
	public class ResourceBuilding : StateController, IResourceProviderBuilding, IBuilding, IBoosterProvider, IUpgradeProvider
	{
		[Inject] private BuildingManager _buildingManager;
		[Inject] private GameManager _gameManager;
		[Tooltip("Maximum level building. 0 - highest possible level")]
		public int MaximumState;

		public override void Initialize()
		{
			_buildingManager.RegisterBuilding(this);
			UpdateState();
			base.Initialize();
			// Hides every state object except the current one, so only one level is visible.
			foreach (var state in States)
			{
				if (state != CurrentState)
				{
					state.GetGameObject().SetActive(false);
				}
			}
		}
		
		public virtual void UpdateState()
		{
			// MaximumState at or beyond States.Length is clamped to the last index
			// so IsLastState stays in range.
			if (MaximumState == 0 || MaximumState >= States.Length)
			{
				MaximumState = States.Length - 1;
			}

			// For example, with 3 states and MaximumState 2, states 0 and 1 are interactable and
			// state 2 is not.
			for (var i = 0; i < States.Length; i++)
			{
				(States[i] as BaseState).Interactable = i < GetMaxState();
			}
		}
		
		public int GetMaxState() => MaximumState;

		public void SetStartState(int number) => StartState = number;

		public void SetMaxState(int number) => MaximumState = number;

		public override bool IsLastState() => CurrentState == States[GetMaxState()];

		/// <summary>
		/// Only UpgradeBuildings is handled; any other booster type does nothing.
		/// </summary>
		public override void AppliedBooster(BoosterType boosterType, params object[] args)
		{
			switch (boosterType)
			{
				case BoosterType.UpgradeBuildings:
					if (!IsLastState())
					{
						OnInteractionFinished();
					}

					break;
			}
		}

		public override void OnInteractionFinished(int multiplier = 1)
		{
			base.OnInteractionFinished(multiplier);
			NextState();
		}

		public override bool IsInteractable()
		{
			// Interaction is also allowed only while the state index is below MaximumState.
			return base.IsInteractable() && GetCurrentStateIndex() < MaximumState;
		}

		public override bool IsAvailableBonus()
		{
			return base.IsAvailableBonus() && IsInteractable();
		}
		
		public float GetLastTime(){
			// float.MaxValue is returned when the current state is not a ResourceProviderState.
			return (CurrentState as ResourceProviderState)?.GetLastTime() ?? float.MaxValue;
		}
		
		public override ResourceStack[] GetGiveResources()
		{
			// Returns an empty array when the current state gives nothing.
			return (CurrentState as ResourceProviderState)?.GetBalanceSettings().Give ?? new ResourceStack[0];
		}
	}
}
