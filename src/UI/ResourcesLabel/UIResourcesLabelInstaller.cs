/*
 * Adds the resources label component, created eagerly, to the canvas child at
 * Static/ResourcesLabel; binding its interfaces lets Zenject call Initialize and Dispose.
 */
using Game.UI.GameCanvas;
using Zenject;

namespace Game.UI.ResourcesLabel
{
    public class UIResourcesLabelInstaller: Installer<UIResourcesLabelInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIResourcesLabel>()
                .FromNewComponentOn(
                    x => x.Container.Resolve<UIGameCanvas>()
                        .transform.Find("Static/ResourcesLabel")
                        .gameObject
                )
                .AsSingle()
                .NonLazy();
        }
    }
}
