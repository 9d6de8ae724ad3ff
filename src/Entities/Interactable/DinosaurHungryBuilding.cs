/*
 * Drives a building whose workers are dinosaurs that get hungry. Once every worker's view reports
 * hungry, Tick fires an interaction-finished signal a single time and shows the sleeping sprite.
 * Interaction, hint and outline are offered only while the workers are hungry. Starting swaps to
 * the active sprite and cancelling swaps back. Finishing feeds each worker, moves it to a start
 * position, hides both sprites, re-arms the hunger check, and fires signals plus the DINO_READY
 * event.
 */
using System.Linq;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Entities.Interactable.Signals;
using Game.Entities.Worker;
using Game.Entities.Worker.Interfaces;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.WorkerManager;
using Spine.Unity;
using UnityEngine;

namespace Game.Entities.Interactable
{
    public class DinosaurHungryBuilding : WorkerBuilding
    {
        /// <summary>
        /// Latch so the hunger reaction in Tick runs once per hungry spell; only
        /// OnInteractionFinished resets it.
        /// </summary>
        private bool _isCheckHungry = true;
        private GameObject _dinoSleepGameObject;
        private GameObject _dinoActivateGameObject;
        
        protected override void Awake()
        {
            base.Awake();
            // Skeleton animations that carry a BaseState are state visuals and are left out. Of
            // the rest, index 0 becomes the sleeping object and index 1 the active one, so at
            // least two such children must exist or indexing throws.
            var skeletonAnimations = transform.GetComponentsInChildren<SkeletonAnimation>()
                .Where(x => x.GetComponent<BaseState>() == null).ToArray();
            _dinoSleepGameObject = skeletonAnimations[0].gameObject;
            _dinoActivateGameObject = skeletonAnimations[1].gameObject;
            _dinoSleepGameObject.SetActive(false);
            _dinoActivateGameObject.SetActive(false);
        }

        protected override void Tick()
        {
            base.Tick();
            if (_isCheckHungry && IsHungry())
            {
                _isCheckHungry = false;
                _signalBus?.Fire(new InteractionFinishedSignal());
                _dinoSleepGameObject.SetActive(true);
                _dinoActivateGameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Empty override, so boosters have no effect on this building.
        /// </summary>
        public override void AppliedBooster(BoosterType boosterType, params object[] args)
        {
        }
        
        public override void OnInteractionFinished(int multipier = 1)
        {
            (CurrentState as IInteractableTarget)?.OnInteractionFinished(multipier);
            foreach (var worker in _workers)
            {
                ((worker as WorkerFacade)?.WorkerView as IHungryProvider)?.Feed();
                // Uses the building's own position when no worker start positions are configured,
                // otherwise start position 0 for every worker.
                worker.GetGameObject().transform.position = WorkerBuildingSettings?.WorkerStartPositions != null
                    ? GetWorkerPosition(0)
                    : transform.position;
            }

            _signalBus?.Fire(new InteractionFinishedSignal());
            _dinoSleepGameObject.SetActive(false);
            _dinoActivateGameObject.SetActive(false);
            _isCheckHungry = true;
            _signalBus?.Fire(new StateChangedSignal());
            SendFsmEvent("DINO_READY");
        }

        public override void OnInteractionStarted()
        {
            base.OnInteractionStarted();
            _dinoSleepGameObject.SetActive(false);
            _dinoActivateGameObject.SetActive(true);
        }

        public override void OnInteractionCancelled()
        {
            base.OnInteractionCancelled();
            _dinoActivateGameObject.SetActive(false);
            _dinoSleepGameObject.SetActive(true);
        }

        public override void WorkerExit(IWorker worker)
        {
            base.WorkerExit(worker);
            _dinoSleepGameObject.SetActive(false);
        }

        public override bool IsInteractable()
        {
            return base.IsInteractable() && IsHungry();
        }

        public override bool IsShowingHint()
        {
            return base.IsShowingHint() && IsHungry();
        }

        public override bool IsShowingOutline()
        {
            return _aviabilityHandler.IsFrozenAvailable() && IsHungry();
        }

        private bool IsHungry()
        {
            // Uses All over the workers. An empty worker list counts as hungry. A worker that is
            // not a WorkerFacade, or whose view has no hunger provider, counts as not hungry.
            return _workers.All(worker =>
                ((worker as WorkerFacade)?.WorkerView as IHungryProvider)?.IsHungry() ?? false);
        }
    }
}
