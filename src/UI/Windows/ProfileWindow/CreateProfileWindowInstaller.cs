/*
 * Binds CreateProfileWindow as one non-lazy instance made from the injected prefab under the
 * UIGlobalCanvas "Windows" child, together with its interfaces so that Zenject calls Initialize.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ProfileWindow
{
    public class CreateProfileWindowInstaller : Installer<CreateProfileWindowInstaller>
    {
        [Inject] public GameObject CreateProfilePrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<CreateProfileWindow>()
                .FromComponentInNewPrefab(CreateProfilePrefab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle().NonLazy();
        }
    }
}
