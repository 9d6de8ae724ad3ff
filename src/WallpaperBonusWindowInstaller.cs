/*
 * Binds WallpaperBonusWindow and its interfaces as one instance created from the injected prefab.
 * The instance is parented under UIGlobalCanvas's "Windows" child and instantiated eagerly.
 */
using Game.UI.GlobalCanvas;
using Game.UI.Windows.Wallpapers;
using UnityEngine;
using Zenject;

public class WallpaperBonusWindowInstaller : Installer<WallpaperBonusWindowInstaller>
{
	[Inject]
	public GameObject WallpapersWindowPrefab;

	public override void InstallBindings()
	{
		Container.BindInterfacesAndSelfTo<WallpaperBonusWindow>().FromComponentInNewPrefab(WallpapersWindowPrefab).UnderTransform(
			(InjectContext x) => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle().NonLazy();
	}
}
