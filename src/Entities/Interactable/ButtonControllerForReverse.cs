/*
 * Turns a press into a two-phase cycle driven by a cooldown state. Finishing an interaction sets
 * state 1 and arms a start flag. While the cooldown is in process, Tick notifies the Press
 * subscribers once and marks the cycle completed. When the cooldown completes, OnInteraction fires
 * the finished event, returns to state 0, notifies subscribers again and clears the flag.
 */
using System;
using System.Collections.Generic;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;

namespace Game.Entities.Interactable
{
    public class ButtonControllerForReverse : ButtonController, IButton
    {
        public List<Action<IButton>> Cancel = new List<Action<IButton>>();
        public CooldownState _cooldownState;
        /// <summary>
        /// Kept apart from the base class's private flag of the same name. Only this class's Tick
        /// and OnInteraction read it, so Complete and Return from the base do not touch it.
        /// </summary>
        private bool _isCompleted;

        private bool _isStarted;

        protected override void Tick()
        {
            base.Tick();
            if ((_cooldownState?.IsCompleted ?? false) && _isCompleted)
            {
                OnInteraction();
            }

            if ((_cooldownState?.IsProcess ?? false) && _isStarted)
            {
                Press?.ForEach(x => { x?.Invoke(this); });
                _isStarted = false;
                _isCompleted = true;
                SendFsmEvent("ON_INTERACTION_FINISHED");
            }
        }

        public override void OnInteractionStarted()
        {
            SendFsmEvent("ON_INTERACTION_STARTED");
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            // Does not call the base, so the base's subscriber loop and reset are skipped here;
            // Tick does the notifying instead.
            SetState(1);
            _isStarted = true;
        }

        public void OnInteraction()
        {
            if (_isCompleted)
            {
                SendFsmEvent("ON_INTERACTION_FINISHED");
                SetState(0);
                Press?.ForEach(x => { x?.Invoke(this); });
                _isCompleted = false;
            }
        }
    }
}
