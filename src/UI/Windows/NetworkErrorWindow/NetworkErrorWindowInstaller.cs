/*
 * Instantiates the NetworkErrorWindow prefab under the global canvas's "Windows" child as a single
 * non-lazy instance, bound as itself and its interfaces, so Construct and Initialize run at
 * startup.
 */
using UnityEngine;
using Zenject;
using Game.UI.GlobalCanvas;

namespace Game.UI.Windows.NetworkErrorWindow
{
	public class NetworkErrorWindowInstaller : Installer<NetworkErrorWindowInstaller>
	{
		[ Inject ] public GameObject NetworkErrorWindowPrefab;

		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<NetworkErrorWindow>()
				.FromComponentInNewPrefab( NetworkErrorWindowPrefab )
				.UnderTransform( x => x.Container.Resolve<UIGlobalCanvas>( ).transform.Find( "Windows" ) )
				.AsSingle()
				.NonLazy();
		}
	}
}
