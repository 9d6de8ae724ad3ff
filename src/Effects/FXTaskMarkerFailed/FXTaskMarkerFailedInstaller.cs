/*
 * Binds the failed-marker manager as a non-lazy singleton under its interfaces. Registers a marker
 * pool that starts with five instances created from the injected prefab, each GameObject named
 * FXTaskMarkerFailed.
 */
using UnityEngine;
using Zenject;

namespace Game.Effects.FXTaskMarkerFailed
{
    public class FXTaskMarkerFailedInstaller : Installer<FXTaskMarkerFailedInstaller>
    {
        [Inject] public GameObject FXTaskMarkerFailedPrefab;
        
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<FXTaskMarkerFailedManager>().AsSingle().NonLazy();
            
            Container
                .BindMemoryPool<FXTaskMarkerFailed, FXTaskMarkerFailed.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(FXTaskMarkerFailedPrefab)
                .WithGameObjectName("FXTaskMarkerFailed")
                .NonLazy();
        }
    }
}
