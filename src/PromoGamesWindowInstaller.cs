/*
 * Binds PromoGamesWindow and its interfaces as one instance built from the injected prefab. The
 * instance is placed under the "Windows" child of UIGlobalCanvas and is created as soon as the
 * container starts.
 */
using Game.UI.GlobalCanvas;
using Game.UI.Windows.Promo;
using UnityEngine;
using Zenject;

public class PromoGamesWindowInstaller : Installer<PromoGamesWindowInstaller>
{
	[Inject]
	public GameObject PromoGamesWindowPrefab;

	public override void InstallBindings()
	{
		Container.BindInterfacesAndSelfTo<PromoGamesWindow>().FromComponentInNewPrefab(PromoGamesWindowPrefab).UnderTransform(
			(InjectContext x) => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle().NonLazy();
	}
}
