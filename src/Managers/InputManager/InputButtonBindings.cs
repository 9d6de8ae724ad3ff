/*
 * Defines thirteen named InControl player actions and produces a lookup from PlayerActionTypes to
 * actions that carry default gamepad bindings. The constructor registers every action by name on
 * the set being built. CreateWithDefaultBindings then builds a separate instance, binds that
 * instance's actions, and records them in the calling instance's dictionary. The returned actions
 * therefore belong to the inner instance, not to the object the method was called on, whose own
 * action fields get no default bindings.
 */
using System.Collections.Generic;
using Game.Entities.Interactable;
using Game.Entities.Interactable.Interfaces;
using InControl;
using UnityEngine;

namespace Game.Managers.InputManager
{
    public class InputButtonBindings : PlayerActionSet
    {
        /// <summary>
        /// Filled only by CreateWithDefaultBindings and returned by reference, so a caller that
        /// edits the returned dictionary edits this field.
        /// </summary>
        private readonly Dictionary<PlayerActionTypes, PlayerAction> _allActions =
                new Dictionary<PlayerActionTypes, PlayerAction>();

        /// <summary>
        /// Each CreatePlayerAction call registers an action on this set under the given name; the
        /// public fields stay null until this constructor has run.
        /// </summary>
        public InputButtonBindings()
        {
            Reject = CreatePlayerAction("Reject");
            Accept = CreatePlayerAction("Accept");
            Square = CreatePlayerAction("Square");
            Triangle = CreatePlayerAction("Triangle");
            Left = CreatePlayerAction("Left");
            Right = CreatePlayerAction("Right");
            Up = CreatePlayerAction("Up");
            Down = CreatePlayerAction("Down");
            RightBumper = CreatePlayerAction("RightBumper");
            LeftBumper = CreatePlayerAction("LeftBumper");
            RightTrigger = CreatePlayerAction("RightTrigger");
            LeftTrigger = CreatePlayerAction("LeftTrigger");
            Options = CreatePlayerAction("Options");
        }

        public Dictionary<PlayerActionTypes, PlayerAction> CreateWithDefaultBindings()
        {
            // Bindings go onto a fresh set rather than this one; the constructor runs again for
            // it, so every action field of buttons already exists here.
            var buttons = new InputButtonBindings();

            buttons.Reject.AddDefaultBinding(InputControlType.Action2);
            // Dictionary.Add throws on a key that is already present, so a second call on the same
            // instance fails at this first key, Reject.
            _allActions.Add(PlayerActionTypes.Reject, buttons.Reject);

            buttons.Accept.AddDefaultBinding(InputControlType.Action1);
            _allActions.Add(PlayerActionTypes.Accept, buttons.Accept);

            // Each direction action takes two default bindings, so either the D-pad or the
            // matching left-stick direction triggers it.
            buttons.Left.AddDefaultBinding(InputControlType.DPadLeft);
            buttons.Left.AddDefaultBinding(InputControlType.LeftStickLeft);
            _allActions.Add(PlayerActionTypes.Left, buttons.Left);

            buttons.Right.AddDefaultBinding(InputControlType.DPadRight);
            buttons.Right.AddDefaultBinding(InputControlType.LeftStickRight);
            _allActions.Add(PlayerActionTypes.Right, buttons.Right);

            buttons.Up.AddDefaultBinding(InputControlType.DPadUp);
            buttons.Up.AddDefaultBinding(InputControlType.LeftStickUp);
            _allActions.Add(PlayerActionTypes.Up, buttons.Up);

            buttons.Down.AddDefaultBinding(InputControlType.DPadDown);
            buttons.Down.AddDefaultBinding(InputControlType.LeftStickDown);
            _allActions.Add(PlayerActionTypes.Down, buttons.Down);

            buttons.LeftBumper.AddDefaultBinding(InputControlType.LeftBumper);
            _allActions.Add(PlayerActionTypes.LeftBumper, buttons.LeftBumper);
            buttons.RightBumper.AddDefaultBinding(InputControlType.RightBumper);
            _allActions.Add(PlayerActionTypes.RightBumper, buttons.RightBumper);

            buttons.Square.AddDefaultBinding(InputControlType.Action3);
            _allActions.Add(PlayerActionTypes.Square, buttons.Square);

            buttons.Triangle.AddDefaultBinding(InputControlType.Action4);
            _allActions.Add(PlayerActionTypes.Triangle, buttons.Triangle);

            buttons.LeftTrigger.AddDefaultBinding(InputControlType.LeftTrigger);
            _allActions.Add(PlayerActionTypes.LeftTrigger, buttons.LeftTrigger);

            buttons.RightTrigger.AddDefaultBinding(InputControlType.RightTrigger);
            _allActions.Add(PlayerActionTypes.RightTrigger, buttons.RightTrigger);

            buttons.Options.AddDefaultBinding(InputControlType.Options);
            buttons.Options.AddDefaultBinding(InputControlType.Start);
            _allActions.Add(PlayerActionTypes.Options, buttons.Options);

            // This is the _allActions field itself, holding all thirteen actions of the inner
            // instance.
            return _allActions;
        }

        public PlayerAction Accept;

        public PlayerAction Down;

        public PlayerAction Left;

        public PlayerAction LeftBumper;

        public PlayerAction LeftTrigger;

        public PlayerAction Options;

        public PlayerAction Reject;

        public PlayerAction Right;

        public PlayerAction RightBumper;

        public PlayerAction RightTrigger;

        public PlayerAction Square;

        public PlayerAction Triangle;

        public PlayerAction Up;
    }
}
