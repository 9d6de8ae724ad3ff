/*
 * Binds ComingSoonWindow as a non-lazy single instance, created from the injected prefab under the
 * global canvas's "Windows" child and exposed through its interfaces, so its Initialize runs.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ComingSoonWindow
{
	public class ComingSoonWindowInstaller : Installer<ComingSoonWindowInstaller>
	{
		[Inject]
		public GameObject ComingSoonWindowPrefab;

		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<ComingSoonWindow>().FromComponentInNewPrefab(ComingSoonWindowPrefab)
				.UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows"))
				.AsSingle()
				.NonLazy();
		}
	}
}
