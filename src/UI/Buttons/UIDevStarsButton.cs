/*
 * A dev-mode button with a localized label that grants five stars and saves when clicked.
 * Construct wires the click and sound listeners, subscribes to localization and dev-mode signals,
 * then writes the label and applies visibility from the cached dev flag. Each DevModeChangedSignal
 * updates that flag and calls Initialize again.
 */
using Game.Helpers.DevModeManager;
using Game.Helpers.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.StarManager;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons
{
    public class UIDevStarsButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        private bool _isDev;
        /// <summary>
        /// Localization key for the label text.
        /// </summary>
        private readonly string _localkit = "ui.mainmenu.devgetstars";
        private LocalizationSystem _localizationSystem;
        private SignalBus _signalBus;
        [SerializeField] private Text _text;
        private WindowManager _windowManager;
        private StarManager _starManager;
        private ISaveManager _saveManager;

        [Inject]
        public void Construct(
            SignalBus signalBus, 
            DevModeManager devModeManager,
            LocalizationSystem localizationSystem,
            StarManager starManager,
            ISaveManager saveManager)
        {
            _saveManager = saveManager;
            _starManager = starManager;
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;
            // The star grant is registered before the click sound, so it runs first on each click.
            _button.onClick.AddListener(OnButtonClick);
            _button?.onClick.AddListener(()=>{
                _signalBus.Fire(new UIAudioPlaySignal()
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            // OnLocalize takes no parameters, so the label is rebuilt on every
            // LocalizationChangedSignal regardless of its contents.
            _signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalize);
            _signalBus?.Subscribe<DevModeChangedSignal>(OnDevModeChanged);
            // The flag must be cached before Initialize, which reads it to decide visibility.
            _isDev = devModeManager.DevModeFlag;
            OnLocalize();
            Initialize();
        }

        /// <summary>
        /// Visibility follows only the cached dev flag.
        /// </summary>
        private void Initialize()
        {
            gameObject.SetActive(_isDev);
        }

        private void OnDevModeChanged(DevModeChangedSignal signal)
        {
            _isDev = signal.Flag;
            Initialize();
        }

        /// <summary>
        /// Adds five stars and saves at once so the new total is written to storage.
        /// </summary>
        private void OnButtonClick()
        {
            _starManager.Increase(5);
            _saveManager.Save();
        }

        private void OnLocalize()
        {
            _text.text = _localizationSystem._(_localkit);
        }
    }
}
