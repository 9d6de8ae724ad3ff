/*
 * Binds the error window as one non-lazy instance. It is built from the injected prefab under the
 * global canvas's "Windows" child, and it is exposed both as its interfaces and as itself.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.GenericErrorWindow
{
    public class GenericErrorWindowInstaller : Installer<GenericErrorWindowInstaller>
    {
        [Inject] public GameObject GenericErrorWindowPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<GenericErrorWindow>().FromComponentInNewPrefab(GenericErrorWindowPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle()
                .NonLazy();
        }
    }
}
