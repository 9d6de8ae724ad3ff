/*
 * Runs a fading overlay while a level pack downloads. Show fades it in and enables the progress
 * bar only when a level pack is loading, and each frame Update copies the download progress into
 * the bar's fill. The window asks WindowManager to hide it when the current pack reports loaded,
 * when a network or space error signal arrives, or when either button is pressed. Construct calls
 * Init, which adds the CanvasGroup that every visibility method relies on, registers the window,
 * and wires buttons and signals; OnDestroy removes that wiring.
 */
using DG.Tweening;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.Interfaces;
using Game.Managers.PackManager;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;
using Game.Managers.FreeSpaceManager;
using Game.Managers.NetworkManager;
using Game.Managers.AudioManager.Signals;
using Game.Managers.AudioManager.Handlers;


namespace Game.UI.Windows.LoadingPackWindow
{
	public class LoadingPackWindow : MonoBehaviour, IWindow, IInitializable
	{
		[ SerializeField ]	private Button _cancelButton;
		[ SerializeField ]	private Button _restoreButton;
		[ SerializeField ]	private Image _progressBar;
		[ SerializeField ]	private TextMeshProUGUI _label;
		private string _localKitPreffyx = "ui.window.loadingpack.";
		private CanvasGroup _canvasGroup;
		private PackManager _packManager;
		private WindowManager _windowManager;
		private LocalizationSystem _localizationSystem;
		private SignalBus _signalBus;

		public virtual void Show(params object[] args )
		{
			// Completing pending tweens first makes an unfinished Hide run its callback, which
			// deactivates the object, before this method reactivates it, so the late callback
			// cannot hide the window after the fade-in starts.
			_canvasGroup.DOComplete( );
			transform.DOComplete( );
			gameObject.SetActive( true );
			_canvasGroup.interactable = true;
			_canvasGroup.blocksRaycasts = true;
			_restoreButton.interactable = true;
			_canvasGroup.DOFade( 1f, .2f );
			// The bar shows only while a level pack is loading; otherwise the window appears
			// without a progress indicator.
			_progressBar.enabled = _packManager.IsLoadingLevelPack();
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


		/// <summary>
		/// Show sets interactable at once, but Hide clears it only when its 0.2 s fade ends, so the
		/// window still counts as showing during fade-out.
		/// </summary>
		public bool IsShowing( )
		{
			return _canvasGroup.interactable;
		}


		/// <summary>
		/// Runs each frame while the object is active. Image clamps fillAmount to 0–1, so a
		/// progress of 0.4 fills 40% of the bar.
		/// </summary>
		public void Update( )
		{
			if( IsShowing() )
			{
				if( !_packManager.IsLoadedCurrentLevelPack() )
				{
					_progressBar.fillAmount = _packManager.GetDownloadProgress();
				}
				else
				{
					// When the pack finishes loading, the window closes itself through the same
					// path as the Cancel button.
					OnCancelClick();
				}
			}
		}


		[ Inject ]
		public void Construct(
			WindowManager windowManager,
			PackManager packManager,
			LocalizationSystem localizationSystem,
			SignalBus signalBus)
		{
			_windowManager = windowManager;
			_localizationSystem = localizationSystem;
			_signalBus = signalBus;
			_packManager = packManager;			
			Init();
		}

		/// <summary>
		/// Called from Construct, so the CanvasGroup exists before Initialize, Show or Update touch
		/// it.
		/// </summary>
		protected virtual void Init()
		{
			_canvasGroup = gameObject.AddComponent<CanvasGroup>( );
			// Alpha 0 with interaction and raycast blocking off keeps the window invisible and
			// click-through until Show.
			_canvasGroup.alpha = 0;
			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;
			

			_windowManager.RegisterWindow( this );

			_cancelButton.onClick.AddListener( OnCancelClick );
			// Each button gets two listeners: its action and a click sound fired through the
			// signal bus.
			_cancelButton.onClick.AddListener( ( ) => { _signalBus.Fire<UIAudioPlaySignal>( new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick } ); } );
			_restoreButton.onClick.AddListener( OnRestoreClick );
			_restoreButton.onClick.AddListener( ( ) => { _signalBus.Fire<UIAudioPlaySignal>( new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick } ); } );
			_signalBus?.Subscribe<LocalizationChangedSignal>( Localize );
			_signalBus?.Subscribe<NetworkErrorSignal>( OnError );
			_signalBus?.Subscribe<SpaceErrorSignal>( OnError );

			Localize( );
		}


		private void Localize( )
		{
			// Builds the key "ui.window.loadingpack.header" and reruns on every
			// LocalizationChangedSignal.
			_label.text = _localizationSystem._( _localKitPreffyx + "header" );
		}


		private void OnError( )
		{
			// The IsShowing check keeps errors that arrive while the window is closed from
			// starting another hide.
			if( IsShowing( ) )
			{
				_windowManager.Hide( this );
			}
		}


		protected void OnCancelClick( )
		{
			_windowManager.Hide( this );
		}


		protected void OnRestoreClick( )
		{
			_windowManager.Hide( this );
		}


		protected virtual void OnDestroy( )
		{
			_cancelButton.onClick.RemoveAllListeners();
			_restoreButton.onClick.RemoveAllListeners();
			_signalBus?.Unsubscribe<LocalizationChangedSignal>( Localize );
			_signalBus?.Unsubscribe<NetworkErrorSignal>( OnError );
			_signalBus?.Unsubscribe<SpaceErrorSignal>( OnError );
		}


		public void Initialize()
		{
			// Deactivating after injection stops Update from running until Show reactivates the
			// object.
			gameObject.SetActive( false );
		}
	}
}
