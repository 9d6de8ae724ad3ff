/*
 * Restarts the level when a dev mode Restart command arrives. It does this by hiding the pause
 * window and switching the game to LevelLoading. Dependencies arrive through the injected method,
 * which must run before Initialize subscribes through the stored SignalBus.
 */
using System;
using Game.Helpers.DevModeManager;
using Game.Managers.AsyncManager;
using Game.UI.Windows;
using Game.UI.Windows.PauseWindow;
using Zenject;

namespace Game.Managers.GameManager.Handlers
{
    public class DevModeRestartHandler : IInitializable, IDisposable
    {
        private AsyncManager.AsyncManager _asyncManager;
        private GameManager _gameManager;
        private SignalBus _signalBus;
        private WindowManager _windowManager;

        public void Dispose()
        {
            // The null check and TryUnsubscribe let Dispose run safely even if injection or
            // subscription never happened.
            _signalBus?.TryUnsubscribe<DevModeCommandSignal>(OnDevModeCommand);
        }

        public void Initialize()
        {
            _signalBus.Subscribe<DevModeCommandSignal>(OnDevModeCommand);
        }

        [Inject]
        public void Consrtuct(SignalBus signalBus, GameManager gameManager, AsyncManager.AsyncManager asyncManager,
            WindowManager windowManager)
        {
            _windowManager = windowManager;
            _asyncManager = asyncManager;
            _gameManager = gameManager;
            _signalBus = signalBus;
        }

        private void OnDevModeCommand(DevModeCommandSignal obj)
        {
            // Every other dev mode command is ignored here.
            if (obj.Command == DevModeCommandSignal.ECommand.Restart)
            {
                _windowManager.Hide<PauseWindow>();
                _gameManager.ChangeState(GameState.LevelLoading);
            }
        }
    }
}
