/*
 * Grants developer bonuses on request. Once initialized, it listens for DevModeCommandSignal. On
 * the Bonuses command, it closes the pause window and adds 10 multifunctional hammers plus 10 each
 * of the acceleration and start-pack boosters. Dependencies arrive through the injected construct
 * method, which has to run before Initialize subscribes through the stored bus, and Dispose
 * removes the subscription.
 */
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager;
using Game.Managers.BoosterManager.Interfaces;
using Game.UI.Windows;
using Game.UI.Windows.PauseWindow;
using Zenject;

namespace Game.Helpers.DevModeManager 
{
    public class DevModeBonusesHandler : IInitializable, System.IDisposable
    {
        private BonusManager _bonusManager;
        private BoosterManager _boosterManager;
        private SignalBus _signalBus;
        private WindowManager _windowManager;

        public void Dispose()
        {
            // TryUnsubscribe tolerates a missing subscription, so Dispose is harmless even if
            // Initialize never ran.
            _signalBus?.TryUnsubscribe<DevModeCommandSignal>(OnDevModeCommand);
        }

        public void Initialize()
        {
            _signalBus.Subscribe<DevModeCommandSignal>(OnDevModeCommand);
        }
        [Inject]
        public void Consrtuct(SignalBus signalBus, 
            WindowManager windowManager,
            BonusManager bonusManager,
            BoosterManager boosterManager)
        {
            _boosterManager = boosterManager;
            _bonusManager = bonusManager;
            _windowManager = windowManager;
            _signalBus = signalBus;
        }
        
        private void OnDevModeCommand(DevModeCommandSignal obj)
        {
            // Win, Lost and Restart commands are ignored here.
            if (obj.Command == DevModeCommandSignal.ECommand.Bonuses)
            {
                _windowManager.Hide<PauseWindow>();
                _bonusManager.IncreaseBonusCount(BonusType.MultifunctionalHammer, 10);
                _boosterManager.IncreaseBoosterCount(BoosterType.Acceleration, 10);
                _boosterManager.IncreaseBoosterCount(BoosterType.StartPack, 10);
            }
        }
    }
}
