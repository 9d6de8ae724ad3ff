/*
 * Shows a network error popup. On Show it moves to the front of its siblings, fades in and fires
 * NetworkForceCheckSignal. Each frame while it counts as showing, Update polls NetworkManager and
 * closes the window through the OK path once the network is available. The OK, warning and header
 * texts come from keys under "ui.window.networkerror." and refresh on LocalizationChangedSignal.
 */
using DG.Tweening;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons.Signals;
using Game.UI.Windows.Interfaces;
using Game.Managers.AudioManager.Signals;
using Game.Managers.AudioManager.Handlers;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;
using Game.Managers.NetworkManager;

namespace Game.UI.Windows.NetworkErrorWindow
{
	public class NetworkErrorWindow : MonoBehaviour, IWindow, IInitializable
	{
		[ SerializeField ] private Button _okButton;
		[ SerializeField ] private Text _okText;
		[ SerializeField ] private Text _warningText;
		[ SerializeField ] private TextMeshProUGUI _headerText;

		private const string _localKitPreffyx = "ui.window.networkerror.";

		private CanvasGroup _canvasGroup;
		private LocalizationSystem _localizationSystem;
		private SignalBus _signalBus;
		private IGameAnalyticsGroup _gameAnalyticsGroup;
		private NetworkManager _networkManager;

		/// <summary>
		/// Set to realtimeSinceStartup at each Show.
		/// </summary>
		private float _spentTime;
		private WindowManager _windowManager;


		public void Show(params object[] args )
		{
			_spentTime = Time.realtimeSinceStartup;
			// As the last sibling, the window draws above the other windows under the same parent.
			transform.SetAsLastSibling();
			gameObject.SetActive( true );
			_canvasGroup.interactable = true;
			_canvasGroup.blocksRaycasts = true;
			// DOKill stops a running fade without completing it, so the callback of an unfinished
			// Hide never runs and cannot deactivate the window just shown.
			_canvasGroup.DOKill( );
			transform.DOComplete( );
			// Fired on every Show, including repeated calls while already visible.
			_signalBus?.Fire<NetworkForceCheckSignal>( new NetworkForceCheckSignal( ) );
			_canvasGroup.DOFade( 1f, .2f ).OnComplete( ( ) => { } );
		}


		public void Hide()
		{
			_canvasGroup.DOComplete( );
			_canvasGroup.DOFade( 0f, .2f ).OnComplete( ( ) =>
			{
				_canvasGroup.interactable = false;
				_canvasGroup.blocksRaycasts = false;
				gameObject.SetActive( false );
			} );
		}


		public bool IsShowing()
		{
			return _canvasGroup.interactable;
		}


		[ Inject ]
		public void Construct(
			WindowManager windowManager,
			LocalizationSystem localizationSystem,
			SignalBus signalBus,
			IGameAnalyticsGroup gameAnalyticsGroup,
			NetworkManager networkManager )
		{
			_gameAnalyticsGroup = gameAnalyticsGroup;
			_windowManager = windowManager;
			_localizationSystem = localizationSystem;
			_signalBus = signalBus;
			_networkManager = networkManager;

			_canvasGroup = gameObject.AddComponent<CanvasGroup>();
			_canvasGroup.alpha = 0;
			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;

			_windowManager.RegisterWindow( this );

			_okButton?.onClick.AddListener( OnOkClick );
			_okButton?.onClick.AddListener( ( ) => { _signalBus.Fire<UIAudioPlaySignal>( new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick } ); } );
			_signalBus?.Subscribe<LocalizationChangedSignal>( OnLocalize );
			OnLocalize();
		}


		private void OnOkClick()
		{
			_windowManager.Hide<NetworkErrorWindow>();
		}


		private void OnLocalize()
		{
			_okText.text = _localizationSystem._( _localKitPreffyx + "ok" );
			_warningText.text = _localizationSystem._( _localKitPreffyx + "warning" );
			_headerText.text = _localizationSystem._( _localKitPreffyx + "header" );
		}


		public void Update()
		{
			if( IsShowing() )
			{
				// Polled every frame, so the window closes on the first frame the network is
				// available, with no user input needed.
				if( _networkManager.IsNetworkAviability() )
				{
					OnOkClick();
				}
			}
		}


		private void OnDestroy()
		{
			_okButton.onClick.RemoveAllListeners();
			_signalBus?.Unsubscribe<LocalizationChangedSignal>( OnLocalize );
		}


		public void Initialize()
		{
			// Deactivating after injection keeps Update from polling the network until Show.
			gameObject.SetActive( false );
		}
	}
}
