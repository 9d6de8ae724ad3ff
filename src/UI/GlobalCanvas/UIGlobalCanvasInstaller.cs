/*
 * Instantiates the global canvas prefab once, declares the tooltip show and hide signals and
 * installs the FPS counter into the same container.
 */
using Game.UI.FpsCounter;
using Game.UI.Tooltip;
using UnityEngine;
using Zenject;

namespace Game.UI.GlobalCanvas
{
    [CreateAssetMenu(fileName = "UIGlobalCanvasInstaller", menuName = "Installers/UIGlobalCanvasInstaller")]
    public class UIGlobalCanvasInstaller : ScriptableObjectInstaller<UIGlobalCanvasInstaller>
    {
        public GameObject GlobalCanvasPrefab;

        public override void InstallBindings()
        {
            // The Canvas injected into UIGlobalCanvas is the Canvas component on that same prefab
            // instance; no other type receives this binding.
            Container.Bind<UnityEngine.Canvas>().FromResolveGetter<UIGlobalCanvas>(x => x.GetComponent<UnityEngine.Canvas>())
                .AsSingle().WhenInjectedInto<UIGlobalCanvas>();

            Container.Bind<UIGlobalCanvas>()
                .FromComponentInNewPrefab(GlobalCanvasPrefab)
                .AsSingle()
                .NonLazy();

            Container.DeclareSignal<ShowTooltipSignal>();
            Container.DeclareSignal<HideTooltipSignal>();

            UIFpsCounterInstaller.Install(Container);
        }
    }
}
