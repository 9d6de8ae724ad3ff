/*
 * Declares OpenWindowSignal, which FailWindow fires on Show, and creates one FailWindow from the
 * injected prefab under the global canvas's Windows child at container start.
 * OpenAnimationComponent is resolved from that window's children, including inactive objects,
 * since the window is deactivated while hidden.
 */
using Game.UI.GlobalCanvas;
using Game.UI.Windows.Components;
using Game.UI.Windows.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.FailWindow
{
    public class FailWindowInstaller : Installer<FailWindowInstaller>
    {
        [Inject] public GameObject FailWindowPrefab;

        public override void InstallBindings()
        {
            Container.DeclareSignal<OpenWindowSignal>();
            
            Container.BindInterfacesAndSelfTo<FailWindow>()
                .FromComponentInNewPrefab(FailWindowPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows"))
                .AsSingle()
                .NonLazy();

            Container
                .BindInterfacesAndSelfTo<OpenAnimationComponent>()
                .FromResolveGetter<FailWindow, OpenAnimationComponent>(x => x.GetComponentInChildren<OpenAnimationComponent>(true))
                .AsSingle()
                .NonLazy();
        }
    }
}
