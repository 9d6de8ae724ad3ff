/*
 * Registers the slot factory and the display component. Each Create call instantiates SlotPrefab
 * under the display's transform, with its own subcontainer set up by
 * UIResourceDisplaySlotInstaller. The display is added to the canvas child at the given path,
 * which must exist, and it is built eagerly.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.ResourceDisplay
{
    public class UIResourceDisplayInstaller : Installer<UIResourceDisplayInstaller>
    {
        [Inject] public GameObject SlotPrefab;

        public override void InstallBindings()
        {
            Container.BindFactory<
                    Entities.Enums.EResourceType,
                    Sprite,
                    UIResourceDisplaySlot, 
                    UIResourceDisplaySlot.Factory>()
                .FromSubContainerResolve()
                .ByNewPrefabInstaller<UIResourceDisplaySlotInstaller>(SlotPrefab)
                .UnderTransform(ctx => ctx.Container.Resolve<UIResourceDisplay>().transform);

            Container.BindInterfacesAndSelfTo<UIResourceDisplay>()
                .FromNewComponentOn(
                    x => x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().transform
                        .Find("Static/SafeHorizontal/ResourceDisplay").gameObject
                ).AsSingle().NonLazy();
        }
    }
}
