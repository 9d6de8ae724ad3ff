/*
 * Shows a loading screen with a numbered hint, a progress bar and a continue prompt while a level
 * loads. Construct receives the dependencies and runs Init, which must happen before Show because
 * Init creates the CanvasGroup and subscribes to signals. Show resets state and fades the window
 * in. A LoadingLevelStartedSignal then supplies the AsyncOperation that Update mirrors into the
 * bar. StartTapToContinueAnim marks loading complete; after that, the button or any active input
 * device calls Hide. Hide switches the game to PreGameplay and fades the window out.
 */
using System;
using DG.Tweening;
using Game.Managers.GameManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.Systems.PremiumMarket;
using Game.UI.Interfaces;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.LoadingLevelWindow.Signals;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Zenject;


namespace Game.UI.Windows.LoadingLevelWindow
{
	public class LoadingLevelWindow : MonoBehaviour, IWindow
	{
		[SerializeField] private Text _textLoading;
		[SerializeField] private Text _textDescription;
		[SerializeField] private Image _imageLoading;
		[SerializeField] private Image _progressBar;
		[SerializeField] private Button _continueButton;

		private CanvasGroup _canvasGroup;
		private WindowManager _windowManager;
		private LocalizationSystem _localizationSystem;
		private SignalBus _signalBus;
		private string _localKitPreffyx = "ui.window.loadinglevel.";
		private AsyncOperation _async;
		private IUIIconLocator _iconLocator;
		private bool _isStarted;
		private int _hint = 1;

		[SerializeField]
		Text _gameTitle;

		private GameManager _gameManager;
		private bool _isLoadingComplete;

		private Sequence _loadingTextSequence;

		private ISaveManager _saveManager;
		private LevelCompletedManager _levelCompletedManager;
		private PremiumMarket _premiumMarket;
		private Helpers.DevModeManager.DevModeManager _devModeManager;

		/// <summary>
		/// args[0] must be a boxed int. The hint key is that value plus one, zero-padded to two
		/// digits, so 4 gives hint_05 and 11 gives hint_12.
		/// </summary>
		public void Show(params object[] args)
		{
			_hint = (int)args[0] + 1;

			var secondPart = _hint < 10? $"0" + _hint: _hint.ToString();

			_textDescription.text = _localizationSystem._($"hint_{secondPart}");

			_progressBar.fillAmount = 0;
			_isStarted = false;
			_isLoadingComplete = false;
			_loadingTextSequence = null;
			gameObject.SetActive(true);

			_canvasGroup.interactable = true;
			_canvasGroup.blocksRaycasts = true;

			Localize();

			DOTween.Complete(_canvasGroup);
			DOTween.Complete(transform);
			_canvasGroup.DOFade(1, 0.2f);

		}

		private void OnClickContinue()
		{
			if (!_isLoadingComplete) return;
			Hide();
		}

		/// <summary>
		/// Sets the flag that OnClickContinue, Hide and the input check in Update all wait for. The
		/// pulsing loop is built only once per Show, because Show clears the sequence reference.
		/// </summary>
		public void StartTapToContinueAnim()
		{
			_isLoadingComplete = true;
			if (_loadingTextSequence == null)
			{
				_loadingTextSequence = DOTween.Sequence();
				_loadingTextSequence
					.Append(_textLoading.DOFade(0.45f, 1f))
					.Append(_textLoading.DOFade(1, 1f))
					.SetLoops(-1);
			}

			_textLoading.text = _localizationSystem._("ui.window.pregameplaypc.text");
		
		}

		/// <summary>
		/// Does nothing until loading is complete. The state change happens at once; only the 0.8
		/// second fade waits. The fade's callback stops the text pulse, restores the text colour
		/// and deactivates the window.
		/// </summary>
		public void Hide()
		{
			if (_isLoadingComplete)
			{
				_async = null;
				
				_progressBar.fillAmount = 1;
				
				DOTween.Complete(_canvasGroup);
				var seq = DOTween.Sequence();

				_gameManager.ChangeState(GameState.PreGameplay);
				seq.Append(_canvasGroup.DOFade(0, 0.8f).OnComplete(() =>
				{
					_canvasGroup.interactable = false;
					DOTween.Kill(_textLoading);
					_loadingTextSequence?.Kill();
					_textLoading.color = Color.white;
					_canvasGroup.blocksRaycasts = false;
					gameObject.SetActive(false);
				}));
			}
		}

		public bool IsShowing()
		{
			// Interactable doubles as the visible flag; before Init creates the group, this
			// returns false.
			return _canvasGroup?.interactable ?? false;
		}
		[Inject]
		public void Construct(WindowManager windowManager,
			LocalizationSystem localizationSystem,
			SignalBus signalBus,
			IUIIconLocator iconLocator,
			GameManager gameManager,
			ISaveManager saveManager,
			LevelCompletedManager levelCompletedManager,
			PremiumMarket premiumMarket,
			Helpers.DevModeManager.DevModeManager devModeManager
		)
		{
			_devModeManager = devModeManager;
			_premiumMarket = premiumMarket;
			_levelCompletedManager = levelCompletedManager;
			_gameManager = gameManager;
			_windowManager = windowManager;
			_signalBus = signalBus;
			_saveManager = saveManager;
			_localizationSystem = localizationSystem;
			_iconLocator = iconLocator;
			Init();
		}

		private void Init()
		{
			// The group starts transparent and ignores input, so the window stays hidden until
			// Show.
			_canvasGroup = gameObject.AddComponent<CanvasGroup>();
			_canvasGroup.alpha = 0;
			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;
			_windowManager.RegisterWindow(this);
			_signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
			_signalBus?.Subscribe<LoadingLevelStartedSignal>(OnLoadingLevelStarted);
			_continueButton.onClick.AddListener(OnClickContinue);
			Localize();
		}

		private void Update()
		{   

			// The bar tracks AsyncOperation.progress while loading and jumps to 1 when done. It
			// stays at 0 until a LoadingLevelStartedSignal arrives.
			if (_async != null && _isStarted)
			{
				if (!_async.isDone)
				{
					_progressBar.fillAmount = _async.progress;
				}
				else
				{
					_progressBar.fillAmount = 1;
				}
			}
			else if (!_isStarted)
			{
				_progressBar.fillAmount = 0;
			}
			
			 if (_isLoadingComplete)
			 {
			     // Any activity on the active InControl device counts as continue, but only in the
			     // PreGameplay or LevelLoading state.
			     if (_gameManager.GetCurrentState() == GameState.PreGameplay || _gameManager.GetCurrentState() == GameState.LevelLoading)
			     {
			         bool useAnyKey = InputManager.ActiveDevice.IsActive;
			         if (useAnyKey)
			         {
			             OnClickContinue();
			         }
			     }
			 }
		}

		private void Localize()
		{
			var secondPart = _hint < 10? $"0" + _hint: _hint.ToString();

			_textDescription.text = _localizationSystem._($"hint_{secondPart}");

			_textLoading.text = _localizationSystem._(_localKitPreffyx + "loading");
		}

		private void OnLoadingLevelStarted(LoadingLevelStartedSignal signal)
		{
			_async = signal.AsyncOperation;
			_isStarted = true;
		}

		private void OnDestroy()
		{   
			// Matches the two subscriptions made in Init.
			_signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
			_signalBus?.Unsubscribe<LoadingLevelStartedSignal>(OnLoadingLevelStarted);
		}
	}
}
