/*
 * Declares the signal the restart window fires on Show, then binds one restart window from the
 * injected prefab under the global canvas's "Windows" child. The binding is eager so the window
 * registers itself at install time.
 */
using Game.UI.GlobalCanvas;
using Game.UI.Windows.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.RestartWindow
{
    public class RestartWindowInstaller : Installer<RestartWindowInstaller>
    {
        #region Inspector Variables

        [Inject] public GameObject RestartWindowPrefab;

        #endregion

		public override void InstallBindings()
		{
            Container.DeclareSignal<OpenWindowSignal>();
            
			Container.BindInterfacesAndSelfTo<RestartWindow>()
				.FromComponentInNewPrefab(RestartWindowPrefab)
				.UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows"))
				.AsSingle()
                .NonLazy();
		}
    }
}
