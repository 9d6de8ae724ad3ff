/*
 * Creates one FailPromoWindow from the injected prefab, under the global canvas's child named
 * Windows, as soon as the container starts. Its interfaces are bound too, so Zenject runs
 * Initialize.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.FailPromoWindow
{
    public class FailPromoWindowInstaller : Installer<FailPromoWindowInstaller>
    {
        [Inject] public GameObject FailPromoWindowPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<FailPromoWindow>()
                .FromComponentInNewPrefab(FailPromoWindowPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows"))
                .AsSingle()
                .NonLazy();
        }
    }
}
