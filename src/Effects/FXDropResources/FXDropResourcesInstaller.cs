/*
 * Registers the resource-drop effect with Zenject: the Image each droppable receives, a pool of
 * prefab instances placed under a named child of the game canvas, and the manager that animates
 * them. The pool starts with ten instances and the manager is created eagerly.
 */
namespace Game.Effects.FXDropResources
{
    using UI.GameCanvas;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    internal class FXDropResourcesInstaller : Installer<FXDropResourcesInstaller>
    {
        [Inject]
        public GameObject DroppableResourcePrefab;

        public override void InstallBindings()
        {
            // Passing true lets the lookup include inactive children, so the Image is found even
            // though pooled instances are kept disabled.
            this.Container
                .Bind<Image>()
                .FromComponentInChildren(true)
                .WhenInjectedInto<FXDroppableResource>();

            this.Container.BindMemoryPool<FXDroppableResource, FXDroppableResource.Pool>()
                .WithInitialSize(10)
                .FromNewComponentOnNewPrefab(this.DroppableResourcePrefab)
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("FXDroppableResources"))
                .NonLazy();

            this.Container.BindInterfacesAndSelfTo<FXDropResourcesManager>().AsSingle().NonLazy();
        }
    }
}
