// Stand-in for InControl.InputDevice (InControl): a device with named controls; the stand-in can press and release them.
using System;
using System.Collections.Generic;

namespace InControl
{
    /// <summary>
    /// A gamepad. Nothing is attached at start; <see cref="InputManager.ActiveDevice"/> is then
    /// <see cref="Null"/>. Stand-in: a test or the player creates one, attaches it with
    /// <see cref="InputManager.AttachDevice"/> and drives it with <see cref="Press"/>,
    /// <see cref="Release"/> and <see cref="SetValue"/>; changes are seen from the next frame.
    /// </summary>
    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("None");

        private readonly Dictionary<InputControlType, InputControl> _controls = new Dictionary<InputControlType, InputControl>();

        public InputDevice() : this("")
        {
        }

        public InputDevice(string name)
        {
            Name = name;
            foreach (InputControlType type in Enum.GetValues(typeof(InputControlType)))
                _controls[type] = new InputControl(type);
            Direction = new TwoAxisInputControl(this);
        }

        public string Name { get; }

        public InputDeviceStyle DeviceStyle { get; set; } = InputDeviceStyle.Unknown;

        public TwoAxisInputControl Direction { get; }

        public InputControl Action1 => GetControl(InputControlType.Action1);

        /// <summary>True in a frame where any control is held or changed.</summary>
        public bool IsActive
        {
            get
            {
                InputManager.Sync();
                foreach (var control in _controls.Values)
                {
                    if (control.RawValue > 0f || control.ChangedThisFrame)
                        return true;
                }

                return false;
            }
        }

        public InputControl GetControl(InputControlType type)
        {
            return _controls[type];
        }

        /// <summary>Stand-in: holds a control down from the next frame on.</summary>
        public void Press(InputControlType type)
        {
            SetValue(type, 1f);
        }

        /// <summary>Stand-in: lets a control go from the next frame on.</summary>
        public void Release(InputControlType type)
        {
            SetValue(type, 0f);
        }

        /// <summary>Stand-in: sets a control's value (0..1) seen from the next frame on.</summary>
        public void SetValue(InputControlType type, float value)
        {
            if (this == Null)
                return;
            InputManager.Sync();
            _controls[type].SetPending(value);
        }

        internal void Commit()
        {
            foreach (var control in _controls.Values)
                control.Commit();
        }

        internal void Clear()
        {
            foreach (var control in _controls.Values)
                control.Clear();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
