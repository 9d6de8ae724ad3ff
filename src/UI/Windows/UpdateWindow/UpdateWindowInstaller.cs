/*
 * Binds UpdateWindow as one eagerly created instance from a new copy of the injected prefab,
 * parented under the "Windows" child of UIGlobalCanvas; binding its interfaces makes Zenject run
 * Initialize.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.UpdateWindow
{
    public class UpdateWindowInstaller : Installer<UpdateWindowInstaller>
    {
        [Inject] public GameObject WindowPrefab;

        public override void InstallBindings()
        {
            Container
                .BindInterfacesAndSelfTo<UpdateWindow>()
                .FromComponentInNewPrefab(WindowPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows"))
                .AsSingle()
                .NonLazy();
        }
    }
}
