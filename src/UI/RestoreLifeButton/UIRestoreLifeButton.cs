/*
 * Keeps two restore-life buttons in step with the lives state and opens the life purchase window
 * from either of them. Injection wires both buttons to one click handler, subscribes to
 * LifesChangedSignal and applies the current lives state at once. Destruction removes the
 * subscription and the button listeners. The installer declares the lives signals and creates the
 * component on a new GameObject when the container is built.
 */
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.LifesManager;
using Game.Managers.LifesManager.Signals;
using Game.UI.Windows;
using Game.UI.Windows.BuyLifeWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.RestoreLifeButton
{
    public class UIRestoreLifeButton : MonoBehaviour
    {
        private LifesManager _lifesManager;
        private Button _restoreButton;
        private Button _restoreButton2;
        
        private WindowManager _windowManager;
        private SignalBus _signalBus;
        
        /// <summary>
        /// Zenject calls this method because of the attribute, whatever its name; the ids select
        /// the two buttons bound with matching ids in the container.
        /// </summary>
        [Inject]
        public void Conctruct([Inject(Id = "RestoreButton")] Button button, [Inject(Id = "RestoreButton2")] Button button2, WindowManager windowManager, LifesManager lifesManager, SignalBus signalBus)
        {
            _restoreButton = button;
            _restoreButton2 = button2;
            _windowManager = windowManager;
            _signalBus = signalBus;
            
            _restoreButton.onClick.AddListener(OnRestoreClick);
            _restoreButton2.onClick.AddListener(OnRestoreClick);
            
            _lifesManager = lifesManager;
            _signalBus.Subscribe<LifesChangedSignal>(OnLifeChanged);
            
            // Applies the lives state now, since the signal only arrives on a later change;
            // without this call both buttons would keep their previous interactable value.
            OnLifeChanged();
        }

        private void OnLifeChanged()
        {
            // Both buttons are disabled while lives are full, and a Unity Button does not raise
            // onClick while it is not interactable.
            _restoreButton2.interactable = !_lifesManager.IsFull;
            _restoreButton.interactable = !_lifesManager.IsFull;
        }

        public void OnRestoreClick()
        {
            if (!_lifesManager.IsFull)
            {
                _windowManager.Show<BuyLifeWindow>();
                _signalBus.Fire(new UIAudioPlaySignal{AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            }
            else
            {
                _signalBus.Fire(new UIAudioPlaySignal{AudioClip = AudioUIHandler.EUIAudioClip.BonusCancel});
            }
        }
        
        private void OnDestroy()
        {
            // TryUnsubscribe does not throw when the handler is not subscribed; RemoveAllListeners
            // clears every non-persistent listener on both buttons, not only this one.
            _signalBus?.TryUnsubscribe<LifesChangedSignal>(OnLifeChanged);
            _restoreButton.onClick.RemoveAllListeners();
            _restoreButton2.onClick.RemoveAllListeners();
        }
    }

    public class UIRestoreLifeButtonInstaller : Zenject.Installer<UIRestoreLifeButtonInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<LifesChangedSignal>();
            Container.DeclareSignal<LifesCallbackSignal>();
            
            // NonLazy builds the component during installation, so its injection, and with it the
            // button wiring, happens without anything resolving it.
            Container.BindInterfacesAndSelfTo<UIRestoreLifeButton>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
        }
    }
}
