/*
 * Declares the three worker signals and binds WorkerManager as a single non-lazy instance under
 * its interfaces and its own type. It gives the prefab array only to WorkerFactory and routes
 * WorkerFacade.Factory creation by worker type through WorkerFactory.
 */
using Game.Entities.Worker;
using Game.Managers.WorkerManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.WorkerManager
{
    [CreateAssetMenu(fileName = "WorkerManagerInstaller", menuName = "Installers/WorkerManagerInstaller")]
    public class WorkerManagerInstaller : ScriptableObjectInstaller<WorkerManagerInstaller>
    {
        public WorkerFacade[] WorkerPrefabs;

        public override void InstallBindings()
        {
            Container.DeclareSignal<WorkerBusySignal>();
            Container.DeclareSignal<WorkerFreeSignal>();
            Container.DeclareSignal<WorkerCreatedSignal>();
            // NonLazy creates the manager when the container is built, and binding its interfaces
            // registers its Initialize and Dispose hooks.
            Container.BindInterfacesAndSelfTo<WorkerManager>().AsSingle().NonLazy();
            Container.BindInstance(WorkerPrefabs).AsSingle().WhenInjectedInto<WorkerFactory>();
            Container.BindFactory<Entities.Enums.EWorkerType, WorkerFacade, WorkerFacade.Factory>().FromFactory<WorkerFactory>();
        }
    }
}
