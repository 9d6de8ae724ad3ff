/*
 * Binds ErrorWindow as one eagerly created instance, built from the injected prefab under the
 * global canvas's "Windows" child.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

public class ErrorWindowInstaller : Installer<ErrorWindowInstaller>
{
	[Inject]
	public GameObject ErrorWindowPrefab;

	public override void InstallBindings()
	{
		Container.BindInterfacesAndSelfTo<ErrorWindow>().FromComponentInNewPrefab(ErrorWindowPrefab).UnderTransform(
			(InjectContext x) => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle().NonLazy();
	}
}
