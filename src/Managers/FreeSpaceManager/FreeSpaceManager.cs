/*
 * Checks free disk space on drive "C:/" and shows an error window when a SpaceErrorSignal arrives.
 * Construction only logs the amount available. Initialize subscribes to the signal and Dispose
 * unsubscribes, so the handler runs only between those two calls. If DiskUtils throws during a
 * space check, the check answers that there is enough space.
 */
using System;
using Game.Helpers.DevModeManager;
using Game.Managers.GameManager;
using Game.Managers.SceneManager;
using Game.UI.Windows;
using Game.UI.Windows.GenericErrorWindow;
using SimpleDiskUtils;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Managers.FreeSpaceManager
{
    public class FreeSpaceManager : IInitializable, IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly WindowManager _windowManager;
        private readonly GameManager.GameManager _gameManager;
        public FreeSpaceManager(SignalBus signalBus, WindowManager windowManager, GameManager.GameManager gameManager)
        {
            _gameManager = gameManager;
            _signalBus = signalBus;
            _windowManager = windowManager;

            try
            {
                Debug.Log($"Available free space on device: {DiskUtils.CheckAvailableSpace("C:/")} mb");
            }
            catch
            {
                Debug.Log($"Can't access to aviable space.");
            }
        }

        public bool AviabilityNeedSpace(long bytes)
        {
            try
            {
                // Bytes become megabytes so they can be compared with the figure the log prints as
                // mb; for example, 5,242,880 bytes gives 5.
                float space = bytes / (float)(1024 * 1024);
                Debug.Log($"Need space: {space} mb, available space: {DiskUtils.CheckAvailableSpace("C:/")} mb");
                return space < DiskUtils.CheckAvailableSpace("C:/");
            }
            catch
            {
                // A failed disk query counts as enough space rather than blocking the caller.
                return true;
            }
        }

        public bool IsAviabilityFreeSpace()
        {
            try
            {
                // Returns true when more than 10 of those units remain. For example, 10 exactly
                // returns false.
                return DiskUtils.CheckAvailableSpace("C:/") > 10;
            }
            catch
            {
                return true;
            }
        }

        private void OnSpaceError()
        {
            Debug.Log("Need free space on device");

            // The error window appears only in the Menu state. In any other state the signal is
            // only logged.
            if (_gameManager.GetCurrentState() == GameManager.GameState.Menu)
                _windowManager.Show<GenericErrorWindow>("ui.window.spaceerror.ok","ui.window.spaceerror.header");
        }

        public void Initialize()
        {
            _signalBus.Subscribe<SpaceErrorSignal>(OnSpaceError);
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<SpaceErrorSignal>(OnSpaceError);
        }
    }
}
