using System;
using Game.Helpers.DevModeManager;
using Game.Managers.GoalManager.Signals;
using Game.UI.Windows;
using Game.UI.Windows.PauseWindow;
using Zenject;

namespace Game.Managers.GoalManager.Handlers
{
    /// <summary>
    /// Turns the developer "Win" command into a real win by reporting every goal completed.
    /// </summary>
    public class DevModeWinHandler : IInitializable, IDisposable
    {
        private SignalBus _signalBus;
        private WindowManager _windowManager;

        public void Dispose()
        {
            // TryUnsubscribe so disposal does not throw if Initialize never subscribed.
            _signalBus?.TryUnsubscribe<DevModeCommandSignal>(OnDevModeCommand);
        }

        public void Initialize()
        {
            _signalBus.Subscribe<DevModeCommandSignal>(OnDevModeCommand);
        }

        [Inject]
        public void Construct(SignalBus signalBus, WindowManager windowManager)
        {
            _windowManager = windowManager;
            _signalBus = signalBus;
        }

        private void OnDevModeCommand(DevModeCommandSignal obj)
        {
            if (obj.Command == DevModeCommandSignal.ECommand.Win)
            {
                // The pause window the command comes from is closed first, so the win window does
                // not open underneath it.
                _windowManager.Hide<PauseWindow>();
                _signalBus.Fire(new AllGoalsCompletedSignal());
            }
        }
    }
}
