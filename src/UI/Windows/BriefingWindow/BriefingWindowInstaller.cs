/*
 * Binds the briefing window as an eagerly created single instance from its prefab under the global
 * canvas's "Windows" child. The window's BrifingGoals is supplied from the window's own children,
 * searching inactive objects too, and only when injected into the BriefingWindow.
 */
using Game.UI.Windows.BriefingWindow.Components;
using Zenject;
using UnityEngine;

namespace Game.UI.Windows.BriefingWindow
{
    public class BriefingWindowInstaller  : Installer<BriefingWindowInstaller>
    { 
        [Inject] public GameObject BriefingWindowPrefab;

        public override void InstallBindings()
        {
            Container.Bind<BrifingGoals>().FromResolveGetter<BriefingWindow>(x => x.GetComponentInChildren<BrifingGoals>(true)).WhenInjectedInto<BriefingWindow>();
           
            Container.BindInterfacesAndSelfTo<BriefingWindow>().FromComponentInNewPrefab(BriefingWindowPrefab).UnderTransform(x => x.Container.Resolve<Game.UI.GlobalCanvas.UIGlobalCanvas>().transform.Find("Windows")).AsSingle().NonLazy();
        }
    }
}
