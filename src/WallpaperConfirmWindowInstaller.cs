/*
 * Binds WallpaperConfirmWindow and its interfaces as one instance built from the injected prefab.
 * The instance sits under the "Windows" child of UIGlobalCanvas and is created when the container
 * starts.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

public class WallpaperConfirmWindowInstaller : Installer<WallpaperConfirmWindowInstaller>
{
	[Inject]
	public GameObject WallpaperConfirmWindowPrefab;

	public override void InstallBindings()
	{
		Container.BindInterfacesAndSelfTo<WallpaperConfirmWindow>().FromComponentInNewPrefab(WallpaperConfirmWindowPrefab).UnderTransform(
			(InjectContext x) => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle().NonLazy();
	}
}
