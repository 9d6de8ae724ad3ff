/*
 * Binds WinWindow as one eagerly created instance from a new copy of the prefab injected under the
 * id "WinWindow", parented under the "Windows" child of UIGlobalCanvas; binding its interfaces
 * makes Zenject run Initialize.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.UI.Windows.WinWindow
{
    public class
        WinWindowInstaller : Installer<WinWindowInstaller>
    {
        [Inject(Id = nameof(WinWindow))] public GameObject WinWindowPrefab;

        public override void InstallBindings()
        {
            Container
                .BindInterfacesAndSelfTo<WinWindow>()
                .FromComponentInNewPrefab(WinWindowPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows"))
                .AsSingle()
                .NonLazy();
        }
    }
}
