/*
 * PlayMaker action that, on entering its state, sets the Interactable flag on the target's
 * StateController's current state to Flag, then finishes at once.
 */
using Game.Entities.Interactable;
using Game.Entities.Interactable.States;
using Game.FSMCustom.Interfaces;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Game.FSMCustom
{
    public class ActivateInteractableObject : FsmStateAction
    {
        public FsmGameObject TargetObject = new FsmGameObject();
        public bool Flag = true;

        public override void OnEnter()
        {
            base.OnEnter();

            // A missing or destroyed target fails Unity's object check and is skipped, but the
            // action still finishes.
            if (TargetObject.Value)
            {
                StateController stateController = TargetObject.Value.GetComponent<StateController>();

                if (stateController != null)
                {
                    ((BaseState)stateController.CurrentState).Interactable = Flag;
                }
            }

            Finish();
        }
    }
}
