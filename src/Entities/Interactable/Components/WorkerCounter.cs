/*
 * Shows one Spine icon for each worker currently inside the building. Construct subscribes to the
 * worker enter and exit signals, which rerun the count. It also subscribes to state changes, which
 * move this counter under the object of the building's new state. Dispose removes all three
 * subscriptions.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;
using Game.Entities.Interactable.Components.Signals;
using Game.Entities.Interactable.Signals;

namespace Game.Entities.Interactable.Components
{
    public class WorkerCounter : MonoBehaviour, System.IDisposable
    {
        private SignalBus _signalBus;
        private SkeletonAnimation[] _skeletonAnimations;
        private WorkerBuilding _workerBuilding;

        [Inject]
        public void Construct(StateController workerBuilding, SignalBus signalBus, SkeletonAnimation[] skeletonAnimations)
        {
            // The injected StateController must be a WorkerBuilding; otherwise the cast gives
            // null.
            _workerBuilding = workerBuilding as WorkerBuilding;
            _skeletonAnimations = skeletonAnimations;
            _signalBus = signalBus;

            _signalBus?.Subscribe<WorkerEnterSignal>(OnWorkerUpdated);            
            _signalBus?.Subscribe<WorkerExitSignal>(OnWorkerUpdated);
            _signalBus?.Subscribe<StateChangedSignal>(OnStateChanged);

            OnWorkerUpdated();
        }

        public void OnWorkerUpdated()
        {
            foreach (var skeleton in _skeletonAnimations)
            {
                skeleton.gameObject.SetActive(false);
            }

            // Shows the first N icons for N workers inside, so there must be at least as many
            // icons as workers. Example: 2 workers and 4 icons leave icons 0 and 1 active.
            for (int i = 0; i < _workerBuilding.WorkerInBuildingCount(); i++)
            {
                _skeletonAnimations[i].gameObject.SetActive(true);
            }
        }

        public void OnStateChanged()
        {
            transform.SetParent(_workerBuilding?.GetCurrentState().GetGameObject().transform);
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<WorkerEnterSignal>(OnWorkerUpdated);
            _signalBus?.Unsubscribe<WorkerExitSignal>(OnWorkerUpdated);
            _signalBus?.Unsubscribe<StateChangedSignal>(OnStateChanged);
        }
    }
}
