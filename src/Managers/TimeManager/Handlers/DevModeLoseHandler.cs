/*
 * Dev-mode helper that forces a loss. Zenject calls Consrtuct through method injection before
 * Initialize, which subscribes to dev-mode commands. A Lost command zeroes the level time and
 * closes the pause window.
 */
using System;
using Game.Helpers.DevModeManager;
using Game.UI.Windows;
using Game.UI.Windows.PauseWindow;
using Zenject;

namespace Game.Managers.TimeManager.Handlers
{
    public class DevModeLoseHandler : IInitializable, IDisposable
    {
        private SignalBus _signalBus;
        private TimeManager _timeManager;
        private WindowManager _windowManager;

        public void Dispose()
        {
            // TryUnsubscribe tolerates the case where Initialize never subscribed, and the null
            // check covers a bus that was never injected.
            _signalBus?.TryUnsubscribe<DevModeCommandSignal>(OnDevModeCommand);
        }

        public void Initialize()
        {
            // No null guard here, so this depends on Consrtuct having already run, which Zenject
            // ensures by injecting before initializing.
            _signalBus.Subscribe<DevModeCommandSignal>(OnDevModeCommand);
        }

        [Inject]
        public void Consrtuct(SignalBus signalBus, TimeManager timeManager, WindowManager windowManager)
        {
            _windowManager = windowManager;
            _timeManager = timeManager;
            _signalBus = signalBus;
        }

        private void OnDevModeCommand(DevModeCommandSignal obj)
        {
            if (obj.Command == DevModeCommandSignal.ECommand.Lost)
            {
                _timeManager.SetTimeToZero();
                // Hides the pause window so the game continues running with zero time left.
                _windowManager.Hide<PauseWindow>();
            }
        }
    }
}
