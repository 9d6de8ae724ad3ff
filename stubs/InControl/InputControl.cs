// Stand-in for InControl.InputControl/TwoAxisInputControl and the control enums (InControl): button and stick states per frame.
using UnityEngine;

namespace InControl
{
    public enum InputControlType
    {
        LeftStickUp,
        LeftStickDown,
        LeftStickLeft,
        LeftStickRight,
        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight,
        Action1,
        Action2,
        Action3,
        Action4,
        LeftBumper,
        RightBumper,
        LeftTrigger,
        RightTrigger,
        Start,
        Options
    }

    public enum InputDeviceStyle
    {
        Unknown,
        Xbox360,
        XboxOne,
        XboxSeries,
        PlayStation3,
        PlayStation4,
        PlayStation5,
        Switch,
        Switch8BitStyle,
        SwitchPro,
        SwitchJoyConLeft,
        SwitchJoyConRight,
        SwitchJoyConPair,
        SwitchSNES
    }

    /// <summary>
    /// One button or half-axis, 0..1. A value set from outside (<see cref="InputDevice.SetValue"/>)
    /// becomes visible at the next frame; WasPressed is true only in the frame where the
    /// pressed state changed.
    /// </summary>
    public class InputControl
    {
        internal const float PressThreshold = 0.5f;

        private float _pending;
        private float _value;
        private float _lastValue;

        /// <summary>
        /// The target is ignored in this stub, unlike InControl, whose InputControl keeps it as its
        /// Target property.
        /// </summary>
        internal InputControl(InputControlType target)
        {
        }

        public float Value
        {
            get
            {
                InputManager.Sync();
                return _value;
            }
        }

        public bool State => Value > PressThreshold;

        public bool IsPressed => State;

        public bool WasPressed
        {
            get
            {
                InputManager.Sync();
                return _value > PressThreshold && !(_lastValue > PressThreshold);
            }
        }

        internal bool LastState => _lastValue > PressThreshold;

        internal bool ChangedThisFrame => _value != _lastValue;

        internal float RawValue => _value;

        internal void SetPending(float value)
        {
            _pending = Mathf.Clamp01(value);
        }

        internal void Commit()
        {
            _lastValue = _value;
            _value = _pending;
        }

        internal void Clear()
        {
            _pending = _value = _lastValue = 0f;
        }

        public static implicit operator bool(InputControl control)
        {
            return control != null && control.IsPressed;
        }
    }

    /// <summary>A direction made of four half-axes (up, down, left, right).</summary>
    public class TwoAxisInputControl
    {
        private readonly InputDevice _device;

        internal TwoAxisInputControl(InputDevice device)
        {
            _device = device;
        }

        public float X => Axis(InputControlType.DPadRight, InputControlType.LeftStickRight) -
                          Axis(InputControlType.DPadLeft, InputControlType.LeftStickLeft);

        public float Y => Axis(InputControlType.DPadUp, InputControlType.LeftStickUp) -
                          Axis(InputControlType.DPadDown, InputControlType.LeftStickDown);

        public Vector2 Vector => new Vector2(X, Y);

        private float Axis(InputControlType dpad, InputControlType stick)
        {
            return Mathf.Max(_device.GetControl(dpad).Value, _device.GetControl(stick).Value);
        }
    }
}
