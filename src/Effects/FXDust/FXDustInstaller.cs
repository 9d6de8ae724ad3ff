/*
 * Registers the dust effect with Zenject: the ParticleSystem found in each instance's children, a
 * pool that starts with three prefab instances, and the manager that shows and hides them.
 */
namespace Game.Effects.FXDust
{
    using UnityEngine;
    using Zenject;

    public class FXDustInstaller : Installer<FXDustInstaller>
    {
        [Inject]
        public GameObject DustPrefab;

        public override void InstallBindings()
        {
            // Passing true includes inactive children, so the ParticleSystem is found on disabled
            // pooled instances.
            this.Container
                .Bind<ParticleSystem>()
                .FromComponentInChildren(true)
                .WhenInjectedInto<FXDust>();

            this.Container.BindMemoryPool<FXDust, FXDust.Pool>()
                .WithInitialSize(3)
                .FromNewComponentOnNewPrefab(this.DustPrefab)
                .NonLazy();

            this.Container.BindInterfacesAndSelfTo<FXDustManager>().AsSingle().NonLazy();
        }
    }
}
