/*
 * Binds BuyLifeWindow and its interfaces as one non-lazy instance from the injected prefab, placed
 * under the global canvas's "Windows" child, so Construct and Initialize run at container start.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.BuyLifeWindow
{
    public class BuyLifeWindowInstaller : Installer<BuyLifeWindowInstaller>
    {
        [Inject] public GameObject BuyLifeWindowPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<BuyLifeWindow>().FromComponentInNewPrefab(BuyLifeWindowPrefab)
                .UnderTransform(x => x.Container.Resolve<GlobalCanvas.UIGlobalCanvas>().transform.Find("Windows"))
                .AsSingle().NonLazy();
        }
    }
}
