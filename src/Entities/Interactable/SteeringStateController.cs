/*
 * A state controller advanced by pressing a set of buttons. Each click completes its button, and
 * once every button has been pressed the interaction finishes and the object moves to its next
 * state.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Helpers;
using Game.Systems.VirtualSortingSystem;

namespace Game.Entities.Interactable
{
    public class SteeringStateController : StateController
    {
        public ButtonController[] Buttons;

        protected int _countPressedButton = 0;

        public override void Initialize()
        {
            base.Initialize();
            // With no buttons the interaction finishes at once, which also advances the state.
            if (Buttons.Length > 0)
            {
                Buttons.ForEach(x => { x.Subscrube(Click); });
            }
            else
            {
               OnInteractionFinished();
            }
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            base.OnInteractionFinished(multiplier);
            NextState();
        }

        public virtual void Click(IButton button)
        {
            button.Complete();
            _countPressedButton++;
            if (_countPressedButton == Buttons.Length)
            {
                OnInteractionFinished();
            }
            else if (IsLastState())
            {
                _countPressedButton = 0;
                SetState(0);
            }
        }

        public override void NextState()
        {
            base.NextState();
            // Reaching the last state lowers Layer by one and realigns the object.
            if (IsLastState())
            {
                Layer -= 1;
                _alignManager.Realign(this);
            }
        }

        /// <summary>
        /// The hammer bonus is never available for this controller.
        /// </summary>
        public override bool IsAvailableBonus()
        {
            return false;
        }
    }
}
