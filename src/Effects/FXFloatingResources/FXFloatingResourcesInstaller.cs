/*
 * Registers two pools of floating resource effects, one built from the prefab injected with id
 * Positive and one from the prefab with id Negative, plus the manager that uses them. Each pool
 * creates 15 instances right away (NonLazy) under the game canvas child named FXFloatingResources.
 * Separate Image and Text bindings for each effect class let each type receive components from its
 * own children.
 */
namespace Game.Effects.FXFloatingResources
{
    using Game.UI.GameCanvas;
    using UnityEngine;

    using UnityEngine.UI;
    using Zenject;

    class FXFloatingResourcesInstaller : Installer<FXFloatingResourcesInstaller>
    {
        [Inject(Id = "Positive")]
        public GameObject FloatingResourcePrefab;

        [Inject(Id = "Negative")]
        public GameObject FloatingResourceNegativePrefab;

        public override void InstallBindings()
        {
            // FromComponentInChildren searches the object being injected, so each pooled instance
            // gets its own Image. WhenInjectedInto limits this binding to FXFloatingResource.
            Container
                .Bind<Image>()
                .FromComponentInChildren()
                .WhenInjectedInto<FXFloatingResource>();
            
            Container
                .Bind<Text>()
                .FromComponentInChildren()
                .WhenInjectedInto<FXFloatingResource>();

            Container
                .BindMemoryPool<FXFloatingResource, FXFloatingResource.Pool>()
                .WithInitialSize(15)
                .FromComponentInNewPrefab(this.FloatingResourcePrefab)
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("FXFloatingResources"))
                .NonLazy();
            
            
            Container
                .Bind<Image>()
                .FromComponentInChildren()
                .WhenInjectedInto<FXNegativeFloatingResource>();
            
            Container
                .Bind<Text>()
                .FromComponentInChildren()
                .WhenInjectedInto<FXNegativeFloatingResource>();

            Container
                .BindMemoryPool<FXNegativeFloatingResource, FXNegativeFloatingResource.Pool>()
                .WithInitialSize(15)
                .FromComponentInNewPrefab(this.FloatingResourceNegativePrefab)
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("FXFloatingResources"))
                .NonLazy();
            
            Container
                .BindInterfacesAndSelfTo<FXFloatingResourcesManager>()
                .AsSingle().NonLazy();
        }
    }
}
