/*
 * Configures the subcontainer of each slot prefab instance that UIResourceDisplaySlot.Factory
 * creates. The factory arguments arrive as the injected ResourceType and Sprite and are passed
 * only to the slot component. That component is added to the container's default parent object.
 * Its two Images are matched by GameObject name, Icon and Arrow, including inactive objects, and
 * its Text comes from the children.
 */
using Game.Entities.Enums;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Image = UnityEngine.UI.Image;

namespace Game.UI.ResourceDisplay
{
    public class UIResourceDisplaySlotInstaller : Installer<UIResourceDisplaySlotInstaller>
    {
        [Inject] public EResourceType ResourceType;
        [Inject] public Sprite Sprite;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIResourceDisplaySlot>()
                .FromNewComponentOn(Container.DefaultParent.gameObject)
                .AsSingle()
                .NonLazy();

            Container
                .Bind<Image>()
                .WithId("Icon")
                .FromComponentsInHierarchy(image => image.name == "Icon", includeInactive: true)
                .AsCached()
                .WhenInjectedInto<UIResourceDisplaySlot>();

            Container
                .Bind<Image>()
                .WithId("Arrow")
                .FromComponentsInHierarchy(image => image.name == "Arrow", includeInactive: true)
                .AsCached()
                .WhenInjectedInto<UIResourceDisplaySlot>();

            Container
                .Bind<Text>()
                .FromComponentInChildren(includeInactive: true)
                .AsSingle()
                .WhenInjectedInto<UIResourceDisplaySlot>();

            Container.BindInstance(Sprite)
                .WhenInjectedInto<UIResourceDisplaySlot>();
            Container.BindInstance(ResourceType)
                .WhenInjectedInto<UIResourceDisplaySlot>();
        }
    }
}
