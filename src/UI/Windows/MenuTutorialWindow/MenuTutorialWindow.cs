/*
 * Shows a one-time tutorial popup. Show takes a localization key and an ITutorialObject and
 * returns at once if the active save storage marks that key as seen; otherwise it reparents the
 * object under the safe area, points an arrow at it and starts a looping bob. When the fade-in
 * finishes, it saves the key as seen and disables the play button through EnablePlayButtonSignal.
 * The close button resets the object, hides the window and re-enables play. Hide reports time on
 * screen to analytics and, after fading out, stops the arrow loop and returns the arrow to the
 * content's position.
 */
using DG.Tweening;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons.Signals;
using Game.UI.Windows.Interfaces;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.AudioManager.Signals;
using Game.Managers.AudioManager.Handlers;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.MenuTutorialWindow
{
	public class MenuTutorialWindow : MonoBehaviour, IWindow, IInitializable
	{
		[ SerializeField ]	private Text _tutorialText;
		[ SerializeField ]	private Button _closeButton;
		[ SerializeField ]	private TextMeshProUGUI _closeText;
		[ SerializeField ]	private RectTransform _arrow;
		[ SerializeField ]	private RectTransform _content;
		[ SerializeField ]	private RectTransform _safeTransform;

		private const string _localKitPreffyx = "ui.window.menututorial.";

		private WindowManager _windowManager;
		private LocalizationSystem _localizationSystem;
		private SignalBus _signalBus;
		private IGameAnalyticsGroup _gameAnalyticsGroup;
		private CanvasGroup _canvasGroup;
		/// <summary>
		/// Holds realtimeSinceStartup from Show, so Hide can report how long the window stayed
		/// open.
		/// </summary>
		private float _spentTime;
		private ITutorialObject _tutorialGameObject;
		private ISaveManager _saveManager;
		/// <summary>
		/// The looping arrow tween, killed once Hide's fade-out completes.
		/// </summary>
		private Sequence _sequence;

		[ Inject ]
		public void Construct(
			WindowManager windowManager,
			LocalizationSystem localizationSystem,
			SignalBus signalBus,
			IGameAnalyticsGroup gameAnalyticsGroup,
			ISaveManager saveManager )
		{
			_gameAnalyticsGroup = gameAnalyticsGroup;
			_windowManager = windowManager;
			_localizationSystem = localizationSystem;
			_saveManager = saveManager;
			_signalBus = signalBus;
			// Adds the CanvasGroup hidden and click-through, as the visibility methods expect.
			_canvasGroup = gameObject.AddComponent<CanvasGroup>();
			_canvasGroup.alpha = 0;
			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;

			_windowManager.RegisterWindow( this );

			_closeButton?.onClick.AddListener( OnCloseClick );
			_closeButton?.onClick.AddListener( ( ) => { _signalBus.Fire<UIAudioPlaySignal>( new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick } ); } );
			_signalBus?.Subscribe<LocalizationChangedSignal>( OnLocalize );
			OnLocalize();
		}


		private void OnCloseClick()
		{
			// _tutorialGameObject is set only in Show after the seen check, so closing relies on a
			// Show that got past its early return.
			_tutorialGameObject.ResetObject();
			_windowManager.Hide<MenuTutorialWindow>();
			_signalBus?.Fire<EnablePlayButtonSignal>( new EnablePlayButtonSignal(){ Flag = true } );
		}

		private void OnLocalize()
		{
			_closeText.text = _localizationSystem._( _localKitPreffyx + "close" );
		}


		public void Show(params object[] args )
		{
			// args must hold a string key at [0] and an ITutorialObject at [1]; fewer elements
			// throw IndexOutOfRangeException, and other types throw InvalidCastException.
			var idTutorial =  (string)args[ 0 ];
			// Comparing with == true treats a null storage as not seen, so the tutorial is shown.
			if( _saveManager.GetActiveStorage()?.GetIsTutorialAlreadyVisible( idTutorial ) == true )
			{
				return;
			}

			_canvasGroup.DOComplete( );
			// The same key serves as the text lookup and as the saved seen-flag id.
			_tutorialText.text = _localizationSystem._( idTutorial );
			
			_tutorialGameObject = (ITutorialObject)args[ 1 ];
			_tutorialGameObject.SetParent( _safeTransform );
			Debug.Log(idTutorial);
			// Places the arrow between content and target, weighted toward the target; with
			// content at (0,0) and target at (100,0), the arrow lands at (67.5,0).
			_arrow.position = _content.position * 0.3f + _tutorialGameObject.GetRectTransform().position * 0.675f;
			// Turns the arrow so its local right-minus-up diagonal points along the vector from
			// the target to the arrow.
			_arrow.transform.rotation = Quaternion.FromToRotation(-_arrow.transform.up + _arrow.transform.right, _arrow.transform.position - _tutorialGameObject.GetRectTransform().position);
			// Both moves use positions read when the sequence is built: first a 20-unit step
			// toward the target over 0.667 s, then a return over 1 s. SetLoops(-1) repeats this
			// until the sequence is killed.
			_sequence = DOTween.Sequence()
				.Append( _arrow.transform.DOMove( _arrow.transform.position - (-_arrow.transform.up + _arrow.transform.right) * 20 , 0.667f ) )
				.Append( _arrow.transform.DOMove( _arrow.transform.position , 1 ) )
				.SetLoops( -1 );

			_gameAnalyticsGroup.ScreenVisit( EScreenType.MenuTutorial );
			_spentTime = Time.realtimeSinceStartup;
			gameObject.SetActive( true );
			_canvasGroup.interactable = true;
			_canvasGroup.blocksRaycasts = true;
			_canvasGroup.DOComplete( );
			transform.DOComplete( );
			_canvasGroup.DOFade( 1f, .2f ).OnComplete( ( ) => 
			{
				// The seen flag is saved and play is disabled only when the fade-in finishes.
				_saveManager.GetActiveStorage()?.SetIsTutorialAlreadyVisible( idTutorial );
				_signalBus?.Fire<EnablePlayButtonSignal>( new EnablePlayButtonSignal(){ Flag = false } );
			} );
			_signalBus.Fire<UIAudioPlaySignal>( new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.TutorialOpen} );
		}


		public void Hide()
		{
			// Reports whole seconds; a stay of 3.6 s is sent as 4.
			_gameAnalyticsGroup.ScreenSpentTime( EScreenType.MenuTutorial, Mathf.RoundToInt( Time.realtimeSinceStartup - _spentTime ) );
			// DOKill(true) completes the tweens on the arrow's transform before killing them.
			_arrow.transform.DOKill( true );
			_canvasGroup.DOComplete( );
			_canvasGroup.DOFade( 0f, .2f ).OnComplete( ( ) =>
			{
				_canvasGroup.interactable = false;
				_canvasGroup.blocksRaycasts = false;
				gameObject.SetActive( false );
				_sequence.Kill();
				// Resetting position and rotation lets the next Show compute placement from the
				// content position again.
				_arrow.position =_content.position;
				_arrow.transform.rotation = Quaternion.identity;
			} );
		}


		public bool IsShowing()
		{
			return _canvasGroup.interactable;
		}


		private void OnDestroy()
		{
			_closeButton.onClick.RemoveAllListeners();
			_signalBus?.Unsubscribe<LocalizationChangedSignal>( OnLocalize );
		}


		public void Initialize()
		{
			gameObject.SetActive( false );
		}
	}
}
