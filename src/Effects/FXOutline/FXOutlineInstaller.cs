/*
 * Registers a pool of ten outline effects built from the injected prefab, plus the outline
 * manager. FXOutline is added as a new component to each copy, and its SpriteRenderer comes from
 * that copy's children.
 */
namespace Game.Effects.FXOutline
{
    using UnityEngine;
    using Zenject;

    public class FXOutlineInstaller : Installer<FXOutlineInstaller>
    {
        [Inject]
        public GameObject OutlinePrefab;

        public override void InstallBindings()
        {
            this.Container
                .Bind<SpriteRenderer>()
                .FromComponentInChildren()
                .WhenInjectedInto<FXOutline>();
            
            this.Container
                .BindMemoryPool<FXOutline, FXOutline.Pool>()
                .WithInitialSize(10)
                .FromNewComponentOnNewPrefab(this.OutlinePrefab)
                .NonLazy();
            
            this.Container
                .BindInterfacesAndSelfTo<FXOutlineManager>()
                .AsSingle()
                .NonLazy();
        }
    }
}
