/*
 * Dev-only button that toggles the localization between Russian and English. It shows only while
 * dev mode is on and follows DevModeChangedSignal. Its label is refreshed on each
 * LocalizationChangedSignal.
 */
using Game.Helpers.DevModeManager;
using Game.Helpers.Signals;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons
{
	public class UISwitchLanguageButton : MonoBehaviour
	{
		[SerializeField]
		private Button _button;

		private readonly string _localkit = "ui.mainmenu.devswitchlanguage";

		private bool _isDev;
		private LocalizationSystem _localizationSystem;

		private SignalBus _signalBus;

		[SerializeField]
		private Text _text;
		private WindowManager _windowManager;

		[Inject]
		public void Construct(SignalBus signalBus, DevModeManager devModeManager,
			LocalizationSystem localizationSystem)
		{
			_localizationSystem = localizationSystem;
			_signalBus = signalBus;

			_button.onClick.AddListener(OnButtonClick);
			_button?.onClick.AddListener(() =>
			{
				_signalBus.Fire(new UIAudioPlaySignal
					{AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
			});

			_signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalize);
			_signalBus?.Subscribe<DevModeChangedSignal>(OnDevModeChanged);

			_isDev = devModeManager.DevModeFlag;

			OnLocalize();
			Initialize();
		}

		private void Initialize()
		{
			// Deactivating the GameObject hides the button but leaves its signal subscriptions in
			// place, so it can reappear when dev mode is turned back on.
			gameObject.SetActive(_isDev);
		}

		private void OnDevModeChanged(DevModeChangedSignal signal)
		{
			_isDev = signal.Flag;
			Initialize();
		}

		private void OnButtonClick()
		{
			// Any current locale other than "ru", English included, switches to "ru"; only "ru"
			// switches to "en".
			if (_localizationSystem.CurrentLocalization() == "ru")
			{
				_localizationSystem.SelectAsset("en");
			}
			else
			{
				_localizationSystem.SelectAsset("ru");
			}
		}

		private void OnLocalize()
		{
			// Reads the label through the localization lookup with this button's key, so the text
			// follows the language chosen by the click.
			_text.text = _localizationSystem._(_localkit);
		}
	}
}
