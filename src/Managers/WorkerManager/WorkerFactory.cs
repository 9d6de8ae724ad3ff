/*
 * Creates workers by type from a prefab array. GetWorkerPrefab picks the first prefab whose
 * GetWorkerType matches, and Create instantiates it through the container so injection runs on the
 * new instance.
 */
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Worker;
using UnityEngine;
using Zenject;

namespace Game.Managers.WorkerManager
{
    public class WorkerFactory : IFactory<EWorkerType, WorkerFacade>
    {
        private readonly DiContainer _container;
        private readonly WorkerFacade[] _workerPrefabs;

        public WorkerFactory(DiContainer container, WorkerFacade[] workerPrefabs)
        {
            _container = container;
            _workerPrefabs = workerPrefabs;
        }

        public WorkerFacade Create(EWorkerType workerType)
        {
            return _container?.InstantiatePrefabForComponent<WorkerFacade>(GetWorkerPrefab(workerType));
        }

        public GameObject GetWorkerPrefab(EWorkerType workerType)
        {
            // A null array or no matching type yields null; null entries in the array are skipped.
            return _workerPrefabs?.Where(x => x?.GetWorkerType() == workerType).Select(x => x.GetGameObject()).FirstOrDefault();
        }
    }
}
