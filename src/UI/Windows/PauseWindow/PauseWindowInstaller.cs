/*
 * Instantiates the PauseWindow prefab under the global canvas's "Windows" child as a single
 * non-lazy instance, and binds controls found by GameObject name in the scene hierarchy for
 * injection.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using Game.UI.GlobalCanvas;
using UnityEngine.Purchasing;
using Game.UI.Buttons;

namespace Game.UI.Windows.PauseWindow
{
	public class PauseWindowInstaller : Installer<PauseWindowInstaller>
	{
		[ Inject ] public GameObject PauseWindowPrefab;

		public override void InstallBindings ( )
		{
			Container.BindInterfacesAndSelfTo<PauseWindow>()
				.FromComponentInNewPrefab( PauseWindowPrefab )
				.UnderTransform( x => x.Container.Resolve<UIGlobalCanvas>( ).transform.Find( "Windows" ) )
				.AsSingle()
				.NonLazy();

			// Each id resolves to the Button components on objects with the given name, including
			// inactive ones, because the second argument is true. AsCached shares the lookup
			// result, and NonLazy resolves it at startup.
			Container.Bind<Button>( ).WithId( "PauseButton" ).FromComponentsInHierarchy( x => x.name == "Pause", true ).AsCached( ).NonLazy( );
			Container.Bind<Button>( ).WithId( "SettingsButton" ).FromComponentsInHierarchy( x => x.name == "Settings", true ).AsCached( ).NonLazy( );
			Container.Bind<Button>( ).WithId( "RestartButton" ).FromComponentsInHierarchy( x => x.name == "Restart", true ).AsCached( ).NonLazy( );
			Container.Bind<Button>( ).WithId( "ExitButton" ).FromComponentsInHierarchy( x => x.name == "Exit", true ).AsCached( ).NonLazy( );
			Container.Bind<Button>( ).WithId( "SkipButton" ).FromComponentsInHierarchy( x => x.name == "Skip", true ).AsCached( ).NonLazy( );

			// Text components on objects named "Text" are injected where the "LabelText" id is
			// requested.
			Container.Bind<Text>( ).WithId( "LabelText" ).FromComponentsInHierarchy( x => x.name == "Text", true ).AsCached( ).NonLazy( );
			// These two unnamed Image bindings are told apart only by their target: "IconM" images
			// go only to UIMusicButton and "IconS" images go only to UISoundButton.
			Container.Bind<Image>( ).FromComponentsInHierarchy( x => x.name == "IconM", true ).AsCached( ).WhenInjectedInto<UIMusicButton >( );
			Container.Bind<Image>( ).FromComponentsInHierarchy( x => x.name == "IconS", true ).AsCached( ).WhenInjectedInto<UISoundButton >( );
		}
	}
}
