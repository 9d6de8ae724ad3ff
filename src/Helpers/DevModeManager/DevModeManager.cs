/*
 * Tracks developer-mode state: DevModeFlag follows DevModeChangedSignal once Initialize
 * subscribes. On each frame, Tick lets F11 flip the flag that disables tutorials and hints. The
 * F11 toggle works only while the switcher is shown, either because herjr_dev_mode.txt exists in
 * the working directory or because the installer's setting is on.
 */
using System;
using System.IO;
using Game.Helpers.Signals;
using UnityEngine;
using Zenject;

namespace Game.Helpers.DevModeManager
{
    public class DevModeManager : IInitializable, IDisposable, ITickable
    {
        private readonly SignalBus _signalBus;
        private readonly bool _showDevModeSwitcher;

        public bool DevModeFlag = false;
        public bool DisableTutorsAndHintsFlag;

        public DevModeManager(SignalBus signalBus, bool showDevModeSwitcher)
        {
            _signalBus = signalBus;
            _showDevModeSwitcher = showDevModeSwitcher;
        }

        public bool IsShowDevModeSwitcher()
        {
            // The working directory is scanned on every call, and Tick makes this call every
            // frame.
            return Directory.GetFiles(Path.GetFullPath("."), "herjr_dev_mode.txt").Length > 0 || _showDevModeSwitcher; 
        }

        public void OnDevModeChanged(DevModeChangedSignal signal)
        {
            DevModeFlag = signal.Flag;
        }

        public bool IsTutorsAndHintsDisabled()
        {
            return DisableTutorsAndHintsFlag;
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<DevModeChangedSignal>(OnDevModeChanged);
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<DevModeChangedSignal>(OnDevModeChanged);
        }

        public void Tick()
        {
            // With the switcher hidden, F11 does nothing and the tutorial flag keeps its value.
            if (IsShowDevModeSwitcher() == false)
            {
                return;
            }
            if (Input.GetKeyDown(KeyCode.F11))
            {
                DisableTutorsAndHintsFlag = !DisableTutorsAndHintsFlag;
            }
        }
    }
}
