// Stand-in for InControl.InputManager/InControlManager (InControl): the attached devices, the active one, and the per-frame update.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// Devices attached through <see cref="AttachDevice"/> (none at start). Control states move on
    /// once per frame, from a hidden MonoBehaviour and on the first read in a frame, so
    /// WasPressed is the same for every reader of one frame. Cleared on EngineLoop.Resetting.
    /// </summary>
    public static class InputManager
    {
        private static readonly List<InputDevice> DeviceList = new List<InputDevice>();
        private static readonly ReadOnlyCollection<InputDevice> ReadOnlyDevices = DeviceList.AsReadOnly();
        private static InputDevice _activeDevice;
        private static int _syncedFrame = -1;
        private static InControlUpdater _updater;

        static InputManager()
        {
            SubscribeReset();
        }

        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;

        /// <summary>Lets the gamepad selection offer objects that are not reachable by path.</summary>
        public static bool chooseInactiveObjects;

        public static ReadOnlyCollection<InputDevice> Devices
        {
            get
            {
                Sync();
                return ReadOnlyDevices;
            }
        }

        /// <summary>The device used last (the first attached one until another is used), else InputDevice.Null.</summary>
        public static InputDevice ActiveDevice
        {
            get
            {
                Sync();
                return _activeDevice ?? InputDevice.Null;
            }
        }

        public static void AttachDevice(InputDevice device)
        {
            if (device == null || device == InputDevice.Null || DeviceList.Contains(device))
                return;
            EnsureUpdater();
            DeviceList.Add(device);
            if (_activeDevice == null)
                _activeDevice = device;
            OnDeviceAttached?.Invoke(device);
        }

        /// <summary>Moves every device's controls to this frame's values, once per frame.</summary>
        internal static void Sync()
        {
            int frame = Time.frameCount;
            if (frame == _syncedFrame)
                return;
            _syncedFrame = frame;
            foreach (var device in DeviceList)
            {
                device.Commit();
                if (device != _activeDevice && device.IsActive)
                    _activeDevice = device;
            }
        }

        private static void EnsureUpdater()
        {
            if (_updater)
                return;
            SubscribeReset();
            var go = new GameObject("[InControl]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _updater = go.AddComponent<InControlUpdater>();
        }

        private static void SubscribeReset()
        {
            EngineLoop.Resetting -= OnEngineResetting;
            EngineLoop.Resetting += OnEngineResetting;
        }

        private static void OnEngineResetting()
        {
            foreach (var device in DeviceList)
            {
                device.Clear();
            }

            DeviceList.Clear();
            _activeDevice = null;
            _syncedFrame = -1;
            _updater = null;
            chooseInactiveObjects = false;
            OnDeviceAttached = null;
            OnDeviceDetached = null;
        }

        /// <summary>Hidden per-frame driver.</summary>
        private sealed class InControlUpdater : MonoBehaviour
        {
            private void Update()
            {
                Sync();
            }
        }
    }

    /// <summary>The scene component that runs InControl in Unity; here the stand-in manager runs without it.</summary>
    public class InControlManager : MonoBehaviour
    {
    }
}
