/*
 * Binds NotLifeWindow and its interfaces as one non-lazy instance from the injected prefab, under
 * the "Windows" child of the global canvas, the same way the buy-life window is bound.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.BuyLifeWindow
{
    public class NotLifeWindowInstaller : Installer<NotLifeWindowInstaller>
    {
        [Inject]
        public GameObject NotLifeWindowPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<NotLifeWindow>().FromComponentInNewPrefab(NotLifeWindowPrefab)
                .UnderTransform(x => x.Container.Resolve<GlobalCanvas.UIGlobalCanvas>().transform.Find("Windows"))
                .AsSingle().NonLazy();
        }
    }
}
