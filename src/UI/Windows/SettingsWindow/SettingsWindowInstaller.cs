/*
 * Creates one settings window at startup from the injected prefab, parented under the global
 * canvas's "Windows" child, and binds it to its interfaces so IInitializable.Initialize runs and
 * hides it.
 */
using Game.UI.GlobalCanvas;
using Zenject;
using UnityEngine;

namespace Game.UI.Windows.SettingsWindow
{
	public class SettingsWindowInstaller : Installer<SettingsWindowInstaller>
	{
		[Inject]
		public GameObject SettingsWindowPrefab;

		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<SettingsWindow>()
				.FromComponentInNewPrefab(SettingsWindowPrefab)
				.UnderTransform(
					x => x.Container
						.Resolve<UIGlobalCanvas>()
						.transform.Find("Windows")
				)
				.AsSingle()
				.NonLazy();
		}
	}
}
