/*
 * Adds the FPS counter to "FPSCanvas/FPSCounter" inside the global canvas, so UIGlobalCanvas must
 * be resolvable here and contain that path.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.FpsCounter
{
    public class UIFpsCounterInstaller : Installer<UIFpsCounterInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIFpsCounter>()
                .FromNewComponentOn(x => x.Container.Resolve<GlobalCanvas.UIGlobalCanvas>().transform
                    .Find("FPSCanvas/FPSCounter").gameObject).AsSingle().NonLazy();
        }
    }
}
