/*
 * A building with upgrade levels that registers with BuildingManager, clamps its maximum level and
 * advances one state per finished interaction until it reaches that level. If no Foundation is
 * set, injection picks the nearest one in the scene. Each finished interaction also fires a bonus
 * update for the multifunctional hammer.
 */
using System.Linq;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.BuildingManager;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.PathFinding.Interfaces;
using ModestTree;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable
{
    public class ProducingBuildingStateController : StateController, IUpgradeProvider, IBuilding
    {
        [SceneObjectsOnly] public Foundation Foundation;
        [Inject] private BuildingManager _buildingManager;
        [Tooltip("Maximum level building. 0 - highest possible level")]
        public int MaximumState;

        /// <summary>
        /// Runs on injection; falls back to the Foundation nearest in 2D, since Vector2 drops z.
        /// </summary>
        [Inject]
        public void Construct()
        {
            if (Foundation == null)
            {
                Foundation = FindObjectsOfType<Foundation>().OrderBy(x =>
                    Vector2.Distance(x.transform.position, transform.position)).FirstOrDefault();
            }

            Assert.IsNotNull(Foundation, "Foundation can't be found for building: " + name);
        }

        public void UpdateState()
        {
            // A value equal to or above States.Length is clamped, so States[GetMaxState()] stays
            // in range.
            if (MaximumState == 0 || MaximumState >= States.Length)
            {
                MaximumState = States.Length - 1;
            }

            // For example, with 4 states and MaximumState 0, the maximum becomes 3, states 0 to 2
            // are interactable and state 3 is not.
            for (int i = 0; i < States.Length; i++)
            {
                (States[i] as BaseState).Interactable = i < GetMaxState();
            }
        }
        
        public int GetMaxState() => MaximumState;

        public void SetStartState(int number) => StartState = number;

        public void SetMaxState(int number) => MaximumState = number;

        public override bool IsLastState() => CurrentState == States[GetMaxState()];
        
        public override void Initialize()
        {
            // UpdateState runs before base.Initialize, so MaximumState is already clamped when
            // base initialization runs.
            _buildingManager.RegisterBuilding(this);
            UpdateState();
            base.Initialize();
        }
        
        public override void OnInteractionFinished(int multiplier = 1)
        {
            base.OnInteractionFinished(multiplier);
            if (!IsLastState())
            {
                NextState();
            }
            // Fired even when the building is already at its last state.
            _signalBus?.Fire(new UpdateBonusSignal() { BonusType = BonusType.MultifunctionalHammer });
        }
        public override bool IsAvailableBonus()
        {
            return base.IsAvailableBonus() && IsInteractable();
        }

        /// <summary>
        /// Goals count when the current state is not an interactable target, is not interactable,
        /// or has its object inactive.
        /// </summary>
        public override bool IsCountGoals()
        {
            var current = GetCurrentState() as IInteractableTarget;
            if (current == null)
            {
                return true;
            }

            return !current.IsInteractable() || !current.GetGameObject().activeSelf;
        }

        public override bool IsPathWillUnblocked()
        {
            var currentIndex = GetCurrentStateIndex();
            // True when the current state is the final array entry or the next state's path is
            // detached; the first check short-circuits, so States[currentIndex + 1] is read only
            // when it is in range.
            return currentIndex + 1 == GetStatesCount() || ((States[currentIndex + 1] as BaseState)?.GetPathSettings().Attached == false);
        }

        /// <summary>
        /// Steps forward until the current state is States[MaximumState].
        /// </summary>
        public override void ToEndState()
        {
            while(!IsLastState())
            NextState();
        }
    }
}
