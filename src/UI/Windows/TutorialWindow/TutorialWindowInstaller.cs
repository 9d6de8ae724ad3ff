/*
 * Declares two tutorial signals and creates the tutorial window at startup from a prefab under the
 * global canvas's "Windows" child. Helpers are then bound to it. TextContent and BonusBlockedLayer
 * are fetched from the window's children, the timebar and stroke pools place new instances under
 * it, and InputBlockedHandler is created as its own singleton. The pool and getter bindings all
 * resolve TutorialWindow, so they depend on the window binding succeeding.
 */
using Game.UI.GlobalCanvas;
using Game.UI.Windows.Signals;
using Game.UI.Windows.TutorialWindow.Signals;
using Zenject;
using UnityEngine;

namespace Game.UI.Windows.TutorialWindow
{
	public class TutorialWindowInstaller : Installer<TutorialWindowInstaller>
	{
		[Inject(Id = "TutorialWindow")]
		public GameObject TutorialWindowPrefab;

		[Inject(Id = "TutorialTimebar")] public GameObject TutorialTimebarPrefab;
		[Inject(Id = "TutorialStroke")] public GameObject TutorialStrokePrefab;

		public override void InstallBindings()
		{
			Container.DeclareSignal<CloseWindowSignal>();
			Container.DeclareSignal<BonusUnblockedSignal>();
			
			Container.BindInterfacesAndSelfTo<TutorialWindow>()
				.FromComponentInNewPrefab(TutorialWindowPrefab)
				.UnderTransform(
					x => x.Container
						.Resolve<UIGlobalCanvas>()
						.transform.Find("Windows")
				)
				.AsSingle()
				.NonLazy();
			
			// Passing true includes inactive children, so the lookup works while the window is
			// hidden. This binding applies only when injecting into TutorialWindow.
			Container.Bind<TextContent>().FromResolveGetter<TutorialWindow>(x => x.GetComponentInChildren<TextContent>(true))
				.WhenInjectedInto<TutorialWindow>();
			
			// An initial size of 0 means no timebar exists until the first spawn, while the stroke
			// pool below pre-builds 3.
			Container.BindMemoryPool<TutorialTimebar, TutorialTimebar.Pool>()
				.WithInitialSize(0)
				.FromComponentInNewPrefab(TutorialTimebarPrefab)
				.UnderTransform(x => x.Container.Resolve<TutorialWindow>().transform)
				.NonLazy();

			Container.BindMemoryPool<TutorialStroke, TutorialStroke.Pool>()
				.WithInitialSize(3)
				.FromComponentInNewPrefab(TutorialStrokePrefab)
				.UnderTransform(x => x.Container.Resolve<TutorialWindow>().transform)
				.NonLazy();
			
			// Reuses the instance found inside the window instead of creating a new one, and
			// exposes its interfaces.
			Container
				.BindInterfacesAndSelfTo<BonusBlockedLayer>()
				.FromResolveGetter<TutorialWindow, BonusBlockedLayer>(x => x.GetComponentInChildren<BonusBlockedLayer>(true))
				.AsSingle()
				.NonLazy();
			
			Container
				.BindInterfacesAndSelfTo<InputBlockedHandler>()
				.AsSingle()
				.NonLazy();
		}
	}
}
