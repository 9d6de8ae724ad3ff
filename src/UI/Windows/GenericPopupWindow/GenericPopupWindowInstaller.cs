/*
 * Binds the popup window as one non-lazy instance. It is built from the injected prefab under the
 * global canvas's "Windows" child and is exposed as its interfaces and as itself.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.GenericPopupWindow
{
    public class GenericPopupWindowInstaller : Installer<GenericPopupWindowInstaller>
    {
        [Inject] public GameObject GenericPopupWindowPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<GenericPopupWindow>().FromComponentInNewPrefab(GenericPopupWindowPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle()
                .NonLazy();
        }
    }
}
