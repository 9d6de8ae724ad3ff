/*
 * Binds the unlock booster window as one instance built from its prefab under the global canvas's
 * "Windows" child. NonLazy creates it at startup, so it registers with the WindowManager straight
 * away.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.UnlockBoosterWindow
{
    public class UnlockBoosterWindowInstaller : Installer<UnlockBoosterWindowInstaller>
    {
        [Inject]
        public GameObject UnlockBoosterWindowPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UnlockBoosterWindow>().FromComponentInNewPrefab(UnlockBoosterWindowPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle()
                .NonLazy();
        }
    }
}
