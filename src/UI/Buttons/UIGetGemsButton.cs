/*
 * A dev-mode button with a localized label that adds 1000 through CoinManager when clicked.
 * Construct wires the click and sound listeners, subscribes to localization and dev-mode signals,
 * and then writes the label and applies visibility from the cached dev flag. Each
 * DevModeChangedSignal updates that flag and reapplies it.
 */
using Game.Helpers.DevModeManager;
using Game.Helpers.Signals;
using Game.Managers.CoinManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons
{
    public class UIGetGemsButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        private CoinManager _coinManager;
        private bool _isDev;
        /// <summary>
        /// Localization key for the label text.
        /// </summary>
        private readonly string _localkit = "ui.mainmenu.devgetgems";
        private LocalizationSystem _localizationSystem;
        private SignalBus _signalBus;
        [SerializeField] private Text _text;
        private WindowManager _windowManager;


        [Inject]
        public void Construct(
            SignalBus signalBus, 
            DevModeManager devModeManager,
            LocalizationSystem localizationSystem,
            CoinManager coinManager)
        {
            _coinManager = coinManager;
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;
            // The grant is registered before the click sound, so it runs first on each click.
            _button.onClick.AddListener(OnButtonClick);
            _button?.onClick.AddListener(()=>{
                _signalBus.Fire(new UIAudioPlaySignal()
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            _signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalize);
            _signalBus?.Subscribe<DevModeChangedSignal>(OnDevModeChanged);
            // The flag is cached before Initialize, which reads it to decide whether the object
            // stays active.
            _isDev = devModeManager.DevModeFlag;
            OnLocalize();
            Initialize();
        }

        private void Initialize()
        {
            gameObject.SetActive(_isDev);
        }

        /// <summary>
        /// Stores the new flag and reapplies visibility straight away.
        /// </summary>
        private void OnDevModeChanged(DevModeChangedSignal signal)
        {
            _isDev = signal.Flag;
            Initialize();
        }

        private void OnButtonClick()
        {
            // Unlike the star buttons, no Save call is made here after the increase.
            _coinManager.Increase(1000,true);
        }

        /// <summary>
        /// Rebuilt on every LocalizationChangedSignal, since the handler ignores the signal's
        /// contents.
        /// </summary>
        private void OnLocalize()
        {
            _text.text = _localizationSystem._(_localkit);
        }
    }
}
