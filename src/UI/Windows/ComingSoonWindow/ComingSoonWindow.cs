/*
 * Shows a notice window with one OK button, which closes it through the window manager. Show
 * brings the window to the front, finishes any pending tweens, activates it, fires a
 * NetworkForceCheckSignal and fades in. Hide fades out and deactivates the window only when the
 * fade ends, so IsShowing stays true until then. The texts come from localization and are
 * refreshed whenever the language changes.
 */
using System;
using DG.Tweening;
using Game.Managers.NetworkManager;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ComingSoonWindow
{
	public class ComingSoonWindow : MonoBehaviour, IWindow, IInitializable
	{
		[SerializeField] private Button _okButton;
		[SerializeField] private Text _okText;
		[SerializeField] private Text _warningText;
		[SerializeField] private TextMeshProUGUI _headerText;
		
		private const string _localKitPreffyx = "ui.window.comingsoon.";
		private CanvasGroup _canvasGroup;
		private LocalizationSystem _localizationSystem;
		private SignalBus _signalBus;
		private IGameAnalyticsGroup _gameAnalyticsGroup;
		private NetworkManager _networkManager;
		private float _spentTime;
		private WindowManager _windowManager;
		
		public void Show(params object[] args)
		{
			_spentTime = Time.realtimeSinceStartup;
			// As the last sibling it draws above the other windows under the same parent.
			transform.SetAsLastSibling();

			// Finishes any unfinished hide fade first, so its deactivating callback cannot run
			// after this Show.
			_canvasGroup.DOComplete();
			transform.DOComplete();
			gameObject.SetActive(true);
			_canvasGroup.interactable = true;
			_canvasGroup.blocksRaycasts = true;

			// Fired on every Show.
			_signalBus?.Fire(new NetworkForceCheckSignal());
			_canvasGroup.DOFade(1f, 0.2f).OnComplete(() =>
			{
			});
		}

		public void Hide()
		{
			_canvasGroup.DOComplete();

			_canvasGroup.DOFade(0f, 0.2f).OnComplete(() =>
			{
				_canvasGroup.interactable = false;
				_canvasGroup.blocksRaycasts = false;

				gameObject.SetActive(false);
			});
		}

		public bool IsShowing()
		{
			return _canvasGroup.interactable;
		}

		/// <summary>
		/// The CanvasGroup is added here and starts hidden. The window registers with the manager,
		/// the OK button gets its handler and then a click sound, and the texts are set
		/// immediately.
		/// </summary>
		[Inject]
		public void Construct(WindowManager windowManager, LocalizationSystem localizationSystem,
			SignalBus signalBus, IGameAnalyticsGroup gameAnalyticsGroup, NetworkManager networkManager)
		{
			_gameAnalyticsGroup = gameAnalyticsGroup;
			_windowManager = windowManager;
			_localizationSystem = localizationSystem;
			_signalBus = signalBus;
			_networkManager = networkManager;
			_canvasGroup = gameObject.AddComponent<CanvasGroup>();
			_canvasGroup.alpha = 0f;
			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;

			_windowManager.RegisterWindow(this);

			_okButton?.onClick.AddListener(OnOkClick);
			_okButton?.onClick.AddListener(() =>
			{
				_signalBus.Fire(new Managers.AudioManager.Signals.UIAudioPlaySignal
				{
					AudioClip = Managers.AudioManager.Handlers.AudioUIHandler.EUIAudioClip.ButtonClick
				});
			});
			_signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalize);
			OnLocalize();
		}


		private void OnOkClick()
		{
			// Closes the window through the manager instead of calling Hide directly.
			_windowManager.Hide(this);
		}

		private void OnLocalize()
		{
			_okText.text = _localizationSystem._(_localKitPreffyx + "ok");
			
			_warningText.text = _localizationSystem._(_localKitPreffyx + "warning");
			_headerText.text = _localizationSystem._(_localKitPreffyx + "header");
		}

		private void OnDestroy()
		{
			_okButton.onClick.RemoveAllListeners();
			_signalBus?.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
		}

		/// <summary>
		/// Keeps the window inactive until the first Show.
		/// </summary>
		public void Initialize()
		{
			gameObject.SetActive(false);
		}
	}
}
