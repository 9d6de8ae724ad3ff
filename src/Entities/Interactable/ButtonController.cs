/*
 * Runs a button on top of the forward state machine. When an interaction finishes, the base class
 * advances the state and every Press subscriber is called with this button. The button then drops
 * back to state 0 unless a subscriber called Complete.
 */
using System;
using System.Collections.Generic;
using Game.Entities.Interactable.Interfaces;

namespace Game.Entities.Interactable
{
    public class ButtonController : ForwardStateController, IButton
    {
        /// <summary>
        /// Subscribers that run after each finished interaction. Subscrube adds a delegate only if
        /// it is not already in the list.
        /// </summary>
        public List<Action<IButton>> Press = new List<Action<IButton>>();
        private bool _isCompleted;

        public override void OnInteractionFinished(int multiplier = 1)
        {
            base.OnInteractionFinished(multiplier);
            Press.ForEach(x => { x.Invoke(this); });
            // Runs after the callbacks, so a subscriber that calls Complete keeps the button from
            // resetting.
            Checked();
        }

        public void Subscrube(Action<IButton> action)
        {
            if (!Press.Contains(action))
            {
                Press.Add(action);
            }
        }

        public void Return()
        {
            SetState(0);
            _isCompleted = false;
        }

        public void Complete()
        {
            _isCompleted = true;
        }

        private void Checked()
        {
            if (!_isCompleted)
                Return();
        }
    }
}
