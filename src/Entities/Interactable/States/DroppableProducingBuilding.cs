/*
 * Building controller that advances one state per finished interaction until it reaches the state
 * at index MaximumState, then stays there. Initialize clamps that index, registers the building
 * with BuildingManager and hides the objects of every state but the current one. Resources come
 * from the current state when it is a DroppableProducingProviderState.
 */
using Game.Entities.Interactable.Handlers;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.AudioManager;
using Game.Managers.BuildingManager;
using Game.Managers.BuildingManager.Interfaces;
using System;
using Game.Entities.Interactable.States;
using Game.Entities.Settings;
using Game.Helpers;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using DG.Tweening;
using Zenject;
using Game.Managers;
using Game.Managers.PathFinding;
using Game.Managers.SaveManager.Interfaces;
using Spine.Unity;
using TMPro;
using UnityEngine;

namespace Game.Entities.Interactable.States
{
    public class DroppableProducingBuilding: DroppableStateController, IResourceProviderBuilding, IBuilding
    {
        [Zenject.Inject]
        private BuildingManager _buildingManager;
        [Tooltip("Maximum level building. 0 - highest possible level")]
        public int MaximumState;

        public override void Initialize()
        {
            // Clamps MaximumState before base initialization and registration, so later reads see
            // a usable index; negative values are left as they are.
            UpdateState();
            base.Initialize();
            _buildingManager.RegisterBuilding(this);
            foreach (IState state in States)
            {
                if (state != CurrentState)
                {
                    state.GetGameObject().SetActive(false);
                }
            }
        }

        /// <summary>
        /// A value of 0 or above States.Length becomes States.Length-1. For example, 5 states with
        /// MaximumState 0 gives 4. A value equal to States.Length is clamped as well.
        /// </summary>
        public virtual void UpdateState()
        {
            if (MaximumState == 0 || MaximumState >= States.Length)
            {
                MaximumState = States.Length-1;
            }
        }

        public int GetMaxState() => MaximumState;

        /// <summary>
        /// With 5 states and MaximumState 2, growth stops at States[2] even though two states
        /// remain.
        /// </summary>
        public override bool IsLastState() => CurrentState == States[GetMaxState()];

        public override void OnInteractionFinished(int multiplier = 1)
        {
            base.OnInteractionFinished(multiplier);
            if (!IsLastState())
            {
                NextState();
                // Path availability is recalculated after NextState, so it reflects the new state.
                _aviabilityHandler.RecalculatePathAviability();
            }
        }

        public float GetLastTime()
        {
            return Single.MaxValue;
        }

        public override ResourceStack[] GetGiveResources()
        {
            // Returns an empty array when the current state is another type or yields null.
            return (CurrentState as DroppableProducingProviderState)?.GetGiveResources() ?? new ResourceStack[0];
        }
    }
}
