/*
 * Binds a single LoadingLevelWindow from the injected prefab under the global canvas's LevelLoad
 * child. It is created immediately, so its Construct runs and registers the window.
 */
using UnityEngine;
using Zenject;
using UnityEngine.Scripting;
using Game.UI.GlobalCanvas;

namespace Game.UI.Windows.LoadingLevelWindow
{
	public class LoadingLevelWindowInstaller : Installer<LoadingLevelWindowInstaller>
	{
		[Inject()]
		public GameObject LoadingLevelWindowPrefab;

		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<LoadingLevelWindow>().FromComponentInNewPrefab(LoadingLevelWindowPrefab).UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("LevelLoad")).AsSingle().NonLazy();
		}
	}
}
