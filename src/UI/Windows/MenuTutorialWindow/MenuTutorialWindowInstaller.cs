/*
 * Instantiates the MenuTutorialWindow prefab under the global canvas's "Windows" child as a single
 * non-lazy instance, bound as itself and its interfaces, so its Construct and Initialize run at
 * startup.
 */
using UnityEngine;
using Zenject;
using Game.UI.GlobalCanvas;

namespace Game.UI.Windows.MenuTutorialWindow
{
	public class MenuTutorialWindowInstaller : Installer<MenuTutorialWindowInstaller>
	{
		[ Inject ] public GameObject MenuTutorialWindowPrefab;

		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<MenuTutorialWindow>()
				.FromComponentInNewPrefab( MenuTutorialWindowPrefab )
				.UnderTransform( x => x.Container.Resolve<UIGlobalCanvas>( ).transform.Find( "Windows" ) )
				.AsSingle()
				.NonLazy();
		}
	}
}
