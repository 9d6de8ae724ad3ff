/*
 * Registers a pool of particle systems taken from new instances of an injected prefab, starting
 * with two, plus the singleton manager that places them over bonus display slots.
 */
using UnityEngine;
using Zenject;

namespace Game.Effects.FXBonusSlot
{
    internal class FXBonusSlotInstaller : Installer<FXBonusSlotInstaller>
    {
        [Inject] public GameObject FXBonusSlotPrefab;

        public override void InstallBindings()
        {
            Container
                .BindMemoryPool<ParticleSystem, MonoMemoryPool<ParticleSystem>>()
                .WithInitialSize(2)
                .FromComponentInNewPrefab(FXBonusSlotPrefab)
                .NonLazy();

            Container.BindInterfacesAndSelfTo<FXBonusSlotManager>().AsSingle().NonLazy();
        }
    }
}
