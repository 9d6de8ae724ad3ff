/*
 * Instantiates the LoadingPackWindow prefab under the global canvas's "Windows" child as a single
 * non-lazy instance, bound as itself and its interfaces, so its injection and
 * IInitializable.Initialize run at startup.
 */
using UnityEngine;
using Zenject;
using Game.UI.GlobalCanvas;


namespace Game.UI.Windows.LoadingPackWindow
{
	public class LoadingPackWindowInstaller : Installer<LoadingPackWindowInstaller>
	{
		[ Inject ] public GameObject LoadingPackWindowPrefab;

		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<LoadingPackWindow>()
				.FromComponentInNewPrefab( LoadingPackWindowPrefab )
				.UnderTransform( x => x.Container.Resolve<UIGlobalCanvas>( ).transform.Find( "Windows" ) )
				.AsSingle()
				.NonLazy();
		}
	}
}
