/*
 * Droppable state whose interaction is carried out by a worker hidden inside a linked select-state
 * object on the path. While a worker is inside, that object is blocked, and this state then
 * reports itself as not interactable, not available, not outlined and not droppable. The linked
 * object is looked up once the game leaves pre-gameplay, so the Is* queries rely on that lookup
 * having happened. Instead of the default worker pipeline, it supplies its own task chain. When
 * the interaction finishes, it unblocks the linked object and advances it to its next state.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker;
using Game.Managers.CancelManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.TaskManager;
using Game.Systems.AISystem;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.AISystem.Tasks;
using ModestTree;
using UnityEngine;
using Zenject;
using static Game.Helpers.ArrayExtensions;

namespace Game.Entities.Interactable.States
{
    public class HiddenDroppableProviderState : DroppableBaseState,
        IRecoveryBonusProvider
    {
        private float _multiplier = 1f;
        
        [Inject] private readonly AIFunctionTask.Factory _aiFunctionTaskFactory;
        [Inject] private readonly AIInteractTask.Factory _aiInteractTaskFactory;
        [Inject] private readonly AITeleportToPositionTask.Factory _aiTeleportToPositionTaskFactory;
        [Inject] private readonly AIDragAndDropTask.Factory _aiDragAndDropTaskFactory;
        [Inject] private readonly AIWaitAviabilityTask.Factory _aiWaitAviabilityTaskFactory;
        [Inject] private readonly TaskManager _taskManager;
        
        /// <summary>
        /// Resolved in OnGameStateChanged and null until then.
        /// </summary>
        private ISelectStateProvider _selectStateProvider;
        private Collider2D _collider;

        public override bool IsInteractable()
        {
            return base.IsInteractable() && !_selectStateProvider.IsBlocked();
        }

        public override bool IsAvailable()
        {
            return base.IsAvailable() && !_selectStateProvider.IsBlocked();
        }

        public override bool IsShowingOutline()
        {
            return base.IsShowingOutline() && !_selectStateProvider.IsBlocked();
        }
        
        public override void Enter()
        {
            base.Enter();
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);

            // Cached here so the pipeline can switch this object's collider off while a worker is
            // inside, and OnInteractionFinished can switch it back on.
            _collider = GetComponent<Collider2D>();
        }

        public override void Exit()
        {
            base.Exit();
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public override bool IsAvailableBonus()
        {
            return false;
        }

        public override bool IsProvideCustomPipeline()
        {
            return true;
        }

        public override bool IsDroppableState()
        {
            // The '!= true' comparison treats a select provider that is not yet resolved as
            // unblocked.
            return base.IsDroppableState() && _selectStateProvider?.IsBlocked() != true;
        }

        public override ECancelCommandType GetCancelType()
        {
            return ECancelCommandType.Uncancel;
        }

        public override bool IsCheckPathToTarget()
        {
            return false;
        }

        /// <summary>
        /// Pushes seven tasks in this order. First, register the worker, disable its collider and
        /// this one, block the linked object and mark the task Preparing. Next, drag the worker to
        /// the spawn position using its speed, the multiplier and its epsilon. Then mark the task
        /// Running, and interact for the target's InteractionTime. After that, hide the worker and
        /// unregister it, and mark the task Finished. Last, wait on the linked object as a state
        /// controller.
        /// </summary>
        public override void ProvisionCustomPipeline(AIController aiController, Task task, IAIFacade aiFacade, float multiplier, bool isPrimaryMode)
        {
            aiController.PushTask(
                _aiFunctionTaskFactory.Create( 
                    (IAIFacade facade) => {
                        // _currentWorkerCount is raised here and lowered in the later hide step,
                        // alongside adding and removing the facade in _workers.
                        _workers.Add(facade);
                        (aiFacade as WorkerFacade).GetCollider().enabled = false;
                        _collider.enabled = false;
                        _selectStateProvider.Blocked();
                        _taskManager.SetTaskStatus(task, ETaskStatus.Preparing);
                        _currentWorkerCount++;
                    }));
            WorkerFacade workerFacade = (WorkerFacade) aiFacade;
            aiController.PushTask(_aiDragAndDropTaskFactory.Create(aiFacade, GetWorkerSpawnPosition(), workerFacade.GetSpeed(), multiplier, workerFacade.GetEpsilon()));

            aiController.PushTask(
                _aiFunctionTaskFactory.Create( 
                    (IAIFacade facade) => {
                        _taskManager.SetTaskStatus(task, ETaskStatus.Running);
                    }));
            aiController.PushTask(_aiInteractTaskFactory.Create(task.GetTarget().GetBalanceSettings().InteractionTime, (float) task.GetTarget().GetBalanceSettings().InteractionType, task.GetTarget(), aiFacade, task));
            aiController.PushTask(
                _aiFunctionTaskFactory.Create( 
                    (IAIFacade facade) => {
                        aiFacade.GetViewController().SetVisibility(false);
                        _currentWorkerCount--;
                        _workers.Remove(facade);
                    }));
            aiController.PushTask(
                _aiFunctionTaskFactory.Create( 
                    (IAIFacade facade) => {
                        _taskManager.SetTaskStatus(task, ETaskStatus.Finished);
                        aiFacade.GetViewController().SetVisibility(false);
                    }));
            // The 'as' cast yields null if the linked provider is not also an IStateController.
            aiController.PushTask(_aiWaitAviabilityTaskFactory.Create(_selectStateProvider as IStateController));
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            // The collider and block are restored before the base finish runs. The linked object
            // is advanced only after that.
            _collider.enabled = true;
            _selectStateProvider.Unblocked();
            base.OnInteractionFinished(multiplier);
            _selectStateProvider.NextState();
        }

        public void SetSpeedMultiplier(float i)
        {
            _multiplier = i;
        }

        /// <summary>
        /// Accepts any value and always returns true.
        /// </summary>
        public bool TrySetSpeedMultiplier(float i)
        {
            _multiplier = i;

            return true;
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Runs when leaving pre-gameplay. It gathers every object connected to any waypoint of
            // this object's path and takes the first one carrying an ISelectStateProvider. The
            // assert fails if none is found.
            if (signal.OldGameState == GameState.PreGameplay)
            {
                List<GameObject> gos = new List<GameObject>();
                _pathController.GetWayPoints().Select(x => x.ConnectedGameObjects).ForEach(x => gos.AddRange(x));
                _selectStateProvider = gos.Where(x => x.GetComponent<ISelectStateProvider>() != null).Select(x => x.GetComponent<ISelectStateProvider>()).FirstOrDefault();
                Assert.IsNotNull(_selectStateProvider, "Need attach to point with fruit's flower or etc.");
            }
        }
    }
}
