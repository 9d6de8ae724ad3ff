/*
 * Registers a pool of FXAdditionalWorker built from the injected prefab, starting with one
 * instance, parented under the game canvas child "FXBoosters". Also registers
 * FXAdditionalWorkerManager as a single instance. Both are created eagerly.
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXAdditionalWorker
{
    public class FXAdditionalWorkerInstaller : Installer<FXAdditionalWorkerInstaller>
    {
        /// <summary>
        /// Injected, so it must be bound in the parent container before InstallBindings runs.
        /// </summary>
        [Inject]
        public GameObject AdditionalWorkerPrefab;
        
        public override void InstallBindings()
        {
            Container.BindMemoryPool<FXAdditionalWorker, FXAdditionalWorker.Pool>()
                .WithInitialSize(1)
                .FromComponentInNewPrefab(AdditionalWorkerPrefab)
                .WithGameObjectName("FXAdditionalWorker")
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("FXBoosters"))
                .NonLazy();
            Container.BindInterfacesAndSelfTo<FXAdditionalWorkerManager>()
                .AsSingle()
                .NonLazy();
        }
    }
}
