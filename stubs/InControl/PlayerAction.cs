// Stand-in for InControl.PlayerAction/PlayerActionSet (InControl): named actions bound to controls of the active device.
using System.Collections.Generic;

namespace InControl
{
    /// <summary>An action is pressed when any of its bound controls on the active device is.</summary>
    public class PlayerAction
    {
        private readonly List<InputControlType> _bindings = new List<InputControlType>();

        internal PlayerAction(string name)
        {
        }

        public void AddDefaultBinding(InputControlType control)
        {
            if (!_bindings.Contains(control))
                _bindings.Add(control);
        }

        public bool WasPressed => Pressed(false) && !Pressed(true);

        public bool WasReleased => !Pressed(false) && Pressed(true);

        private bool Pressed(bool lastFrame)
        {
            foreach (var control in Controls())
            {
                if (lastFrame ? control.LastState : control.IsPressed)
                    return true;
            }

            return false;
        }

        private IEnumerable<InputControl> Controls()
        {
            var device = InputManager.ActiveDevice;
            foreach (var binding in _bindings)
                yield return device.GetControl(binding);
        }
    }

    public abstract class PlayerActionSet
    {
        private readonly List<PlayerAction> _actions = new List<PlayerAction>();

        public PlayerAction CreatePlayerAction(string name)
        {
            var action = new PlayerAction(name);
            _actions.Add(action);
            return action;
        }
    }

    public static class Utility
    {
        /// <summary>Angle in degrees, clockwise from up, of a direction (0 for a zero vector).</summary>
        public static float VectorToAngle(UnityEngine.Vector2 vector)
        {
            if (vector.x == 0f && vector.y == 0f)
                return 0f;
            return UnityEngine.Mathf.Atan2(vector.x, vector.y) * UnityEngine.Mathf.Rad2Deg;
        }

        /// <summary>Wraps an angle into 0..360.</summary>
        public static float NormalizeAngle(float angle)
        {
            while (angle < 0f)
                angle += 360f;
            while (angle > 360f)
                angle -= 360f;
            return angle;
        }
    }
}
