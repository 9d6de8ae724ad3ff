/*
 * Binds ChestStarWindow as a non-lazy single instance, created from the injected prefab under the
 * global canvas's "Windows" child and exposed through its interfaces, so its Initialize runs.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ChestStarWindow
{
	public class ChestStarWindowInstaller : Installer<ChestStarWindowInstaller>
	{
		[Inject]
		public GameObject ChestStarWindowPrefab;

		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<ChestStarWindow>().FromComponentInNewPrefab(ChestStarWindowPrefab)
				.UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows"))
				.AsSingle()
				.NonLazy();
		}
	}
}
