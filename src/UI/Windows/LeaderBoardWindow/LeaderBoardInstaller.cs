/*
 * Binds one LeaderBoardWindow, created from the injected prefab under the global canvas's Windows
 * child, as an eagerly built singleton with its interfaces.
 */
using UnityEngine;
using Zenject;
using UnityEngine.Scripting;
using Game.UI.GlobalCanvas;

namespace Game.UI.Windows.LeaderBoardWindow
{
	public class LeaderBoardInstaller : Installer<LeaderBoardInstaller>
	{
		[Inject]
		public GameObject LeaderBoardPrefab;

		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<LeaderBoardWindow>().FromComponentInNewPrefab(LeaderBoardPrefab).UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle().NonLazy();
		}
	}
}
