/*
 * Binds ChestLevelWindow and its interfaces as one non-lazy instance from the injected prefab,
 * placed under the global canvas's "Windows" child, so it registers itself with WindowManager at
 * startup.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ChestLevelWindow
{
    public class ChestLevelWindowInstaller : Installer<ChestLevelWindowInstaller>
    {
        [Inject] public GameObject ChestLevelWindowPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ChestLevelWindow>().FromComponentInNewPrefab(ChestLevelWindowPrefab)
                .UnderTransform(x => x.Container.Resolve<GlobalCanvas.UIGlobalCanvas>().transform.Find("Windows"))
                .AsSingle().NonLazy();
        }
    }
}
