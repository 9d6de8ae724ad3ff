/*
 * Shows a single localized text panel without animation: Show snaps it to full opacity, and Hide
 * deactivates it at once. The text is filled in Construct and refreshed on each
 * LocalizationChangedSignal. The installer creates one instance from a prefab under the global
 * canvas's "Windows" child at startup, and binds an AspectRatioFitter for this window alone.
 */
using DG.Tweening;
using Game.Managers.InputManager;
using Game.Systems.LocalizationSystem;
using Game.UI.GlobalCanvas;
using Game.UI.Interfaces;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.PreGameplayWindow
{
	public class PreGameplayWindow : MonoBehaviour, IWindow
	{
		#region Reference fields

		private CanvasGroup _canvasGroup;
		[SerializeField]
		private Text _text;
		
		private IUIIconLocator _iconLocator;
		private LocalizationSystem _localizationSystem;
		private WindowManager _windowManager;
		private Sequence _sequence;
		private SignalBus _signalBus;
		private AspectRatioFitter _fitter;
		#endregion

		/// <summary>
		/// Alpha is set directly rather than faded; completing the tweens afterwards finishes any
		/// animation left on the group, the transform or the sequence.
		/// </summary>
		public void Show(params object[] args)
		{
			gameObject.SetActive(true);
			_canvasGroup.interactable = true;
			_canvasGroup.blocksRaycasts = true;
			_canvasGroup.alpha = 1;
			DOTween.Complete(_canvasGroup);
			DOTween.Complete(transform);
			DOTween.Complete(_sequence);
			_signalBus.Fire(new InputWindowsSignal()
			{
				IsWindowOpen = true
			});
		}

		/// <summary>
		/// Unlike the faded windows, hiding is immediate, so IsShowing turns false and the object
		/// is inactive before this returns.
		/// </summary>
		public void Hide()
		{
			DOTween.Complete(_canvasGroup);
			DOTween.Complete(_sequence);
			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;
			gameObject.SetActive(false);
			
			_canvasGroup.alpha = 0;
		}

		public bool IsShowing()
		{
			return _canvasGroup.interactable;
		}

		[Inject]
		public void Construct(
			WindowManager windowManager,
			LocalizationSystem localizationSystem,
			IUIIconLocator iconLocator,
			AspectRatioFitter fitter,
			SignalBus signalBus)
		{
			_signalBus = signalBus;
			_fitter = fitter;
			_iconLocator = iconLocator;
			_localizationSystem = localizationSystem;
			_windowManager = windowManager;
			_canvasGroup = gameObject.AddComponent<CanvasGroup>();
			_canvasGroup.alpha = 0;
			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;
			_windowManager.RegisterWindow(this);
			// Localize is also called once directly, because the signal only reports later
			// language changes.
			_signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
			Localize();
		}
		
		private void Localize()
		{
			_text.text = _localizationSystem._("ui.window.pregameplaypc.text");
		}
		
		private void OnDestroy()
		{
			_signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
		}
	}

	public class PreGameplayWindowInstaller : Installer<PreGameplayWindowInstaller>
	{
		[Inject]
		public GameObject PreGameplayWindowPrefab;

		public override void InstallBindings()
		{
			// The true argument lets the lookup include inactive objects, and WhenInjectedInto
			// limits this binding to PreGameplayWindow.
			Container
				.Bind<AspectRatioFitter>()
				.FromComponentInChildren(true)
				.WhenInjectedInto<PreGameplayWindow>();

			// NonLazy creates the window at startup, so Construct registers it with WindowManager
			// before anything asks to show it.
			Container
				.BindInterfacesAndSelfTo<PreGameplayWindow>()
				.FromComponentInNewPrefab(PreGameplayWindowPrefab)
				.UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows"))
				.AsSingle()
				.NonLazy();
		}
	}
}
