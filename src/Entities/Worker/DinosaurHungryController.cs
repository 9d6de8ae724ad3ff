/*
 * Runs a dinosaur worker whose work ends in a hunger cycle: after an interaction it walks back to
 * its building, asks the hunger provider to become hungry, and waits for food before it reports
 * itself free. RunTask builds one of three task sequences on the AI controller: the target's own
 * pipeline, the first worker's full run, or a helper's run. Every branch ends in GoHomeTask. The
 * _isInteraction flag links the two halves: interactions set it, and GoHomeTask clears it once a
 * food wait has been queued, so a later trip home skips the hunger steps.
 */
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker;
using Game.Entities.Worker.Interfaces;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager.Signals;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.AISystem.Tasks;
using ModestTree;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker
{
    public class DinosaurHungryController : WorkerController, IInitializable
    {
        [Inject] private readonly AIWaitFoodTask.Factory _aiWaitFoodTaskFactory;
        [Inject] private readonly AISecondaryInteractHungryTask.Factory _aiSecondaryInteractHungryTaskFactory;
        [Inject] private readonly AIInteractHungryTask.Factory _aiInteractHungryTaskFactory;
        [Inject] private readonly IHungryProvider _hungryProvider;

        /// <summary>
        /// Starts true, so the GoHomeTask queued by Initialize already includes the hunger steps
        /// unless the provider reports that everyone is fed.
        /// </summary>
        private bool _isInteraction = true;

        public void Initialize() => GoHomeTask(0f);
        public override void DragAndDrop(Vector3 lastPosition) { }
        public override void GoToSpawnPoint(Vector3 point) { }

        public override void RunTask(Game.Managers.TaskManager.Task task)
        {
            // Precondition: the worker must not already be busy. The state, busy signal and
            // current task are all set before any step is pushed.
            Assert.That(!_model.GetWorkerState().IsBusy());
            _aiController.Reset();
            _model.SetWorkerState(EWorkerState.Busy);
            _signalBus.Fire(new WorkerBusySignal {Worker = _workerFacade});
            _model.SetCurrentTask(task);

            // This value picks the branch below; only the first worker changes the task status.
            var isFirstWorker = task.IsFirstWorkerAssigned(_workerFacade);

            // A target with its own pipeline pushes its steps through ProvisionCustomPipeline,
            // which receives the combined _multiplier * _totemMultiplier and the first-worker
            // flag; the two function tasks pushed after it then mark the task Finished and start
            // the trip home.
            if (task.GetTarget() is IInteractableTarget interactable && interactable.IsProvideCustomPipeline())
            {
                _taskManager.SetTaskStatus(task, ETaskStatus.Preparing);
                interactable.ProvisionCustomPipeline(_aiController, task, _workerFacade, _multiplier * _totemMultiplier, isFirstWorker);
                
                _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    _taskManager.SetTaskStatus(task, ETaskStatus.Finished);
                    _isInteraction = true;
                }));
                
                _aiController.PushTask(_aiFunctionTaskFactory.Create(facade => GoHomeTask(_goHomeTimeout)));
                return;
            }

            // Each status (Preparing, WaitingOthers, Running, Finished) is set by a function task
            // placed between the move, wait and interact steps, so the status changes when the AI
            // reaches that step, not when RunTask is called.
            if (isFirstWorker)
            {
                _taskManager.SetTaskStatus(task, ETaskStatus.Preparing);
                _aiController.PushTask(_aiMoveToObjectTaskFactory.Create(task.GetTarget().GetGameObject(), 0f, false));
                _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    _taskManager.SetTaskStatus(task, ETaskStatus.WaitingOthers);
                }));
                _aiController.PushTask(_aiWaitingForOtherWorkersFactory.Create(task));

                _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    _taskManager.SetTaskStatus(task, ETaskStatus.Running);
                }));

                // The interaction time and the InteractionType enum, cast to float, are read from
                // the target's balance settings.
                _aiController.PushTask(_aiInteractHungryTaskFactory.Create(_hungryProvider, task.GetTarget().GetBalanceSettings().InteractionTime,
                                                                   (float)task.GetTarget().GetBalanceSettings().InteractionType, task.GetTarget(), _workerFacade, task));

                _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    _taskManager.SetTaskStatus(task, ETaskStatus.Finished);
                    _isInteraction = true;
                }));
                _aiController.PushTask(_aiFunctionTaskFactory.Create(facade => GoHomeTask(_goHomeTimeout)));
            }
            else
            {
                _aiController.PushTask(_aiMoveToObjectTaskFactory.Create(task.GetTarget().GetGameObject(), 0f, false));
                _aiController.PushTask(_aiWaitingForOtherWorkersFactory.Create(task));
                // Helpers get the task as well; their countdown speed is read from it.
                _aiController.PushTask(_aiSecondaryInteractHungryTaskFactory.Create(_hungryProvider, task.GetTarget().GetBalanceSettings().InteractionTime,
                                                                           (float)task.GetTarget().GetBalanceSettings().InteractionType, task.GetTarget(), _workerFacade, task));
                // Helpers set the flag and go home in one step and leave the task status alone.
                _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    _isInteraction = true;
                    GoHomeTask(_goHomeTimeout);
                }));
            }
        }

        public override void StartExitSequence(GameObject target)
        {
            _workerFacade.WorkerProviderBuilding.WorkerExit(_workerFacade);
            base.StartExitSequence(target);
        }

        public override void GoHomeTask(float delay)
        {
            // The steps inside are pushed only when this function task itself runs, so
            // _isInteraction and IsAllFeed are read at that moment, not when GoHomeTask is called.
            _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
            {
                // While a hunger cycle is pending, the walk home is reported as Busy; otherwise it
                // is reported as Free.
                if (_isInteraction)
                {
                    _aiController.PushTask(_aiFunctionTaskFactory.Create(innerFacade =>
                    {
                        _model.SetWorkerState(EWorkerState.Busy);
                        _signalBus.Fire(new WorkerBusySignal {Worker = _workerFacade});
                    }));
                }
                else
                {
                    _aiController.PushTask(_aiFunctionTaskFactory.Create(innerFacade =>
                    {
                        _model.SetWorkerState(EWorkerState.Free);
                        _signalBus.Fire(new WorkerFreeSignal {Worker = _workerFacade});
                    }));
                }

                _aiController.PushTask(_aiMoveToPositionTaskFactory.Create(_workerFacade.WorkerProviderBuilding.GetWorkerPosition(_workerFacade), 0f, false));

                // The flag is cleared when the hunger steps are queued, not when the food arrives.
                // Example: the Initialize call runs with the flag true and IsAllFeed false, so it
                // queues Hungry and a food wait; a second call before any new interaction queues
                // neither.
                if (!_hungryProvider.IsAllFeed() && _isInteraction)
                {
                    _aiController.PushTask(_aiFunctionTaskFactory.Create(innerFacade => { _hungryProvider.Hungry(); }));
                    _aiController.PushTask(_aiWaitFoodTaskFactory.Create(_hungryProvider));
                    _isInteraction = false;
                }

                // Whichever path was taken, the nested sequence ends with the worker Free.
                _aiController.PushTask(_aiFunctionTaskFactory.Create(innerFacade =>
                {
                    _model.SetWorkerState(EWorkerState.Free);
                    _signalBus.Fire(new WorkerFreeSignal {Worker = _workerFacade});
                }));
            }));

            // This Free step is pushed right away, next to the outer function task, not inside the
            // nested sequence.
            _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
            {
                _model.SetWorkerState(EWorkerState.Free);
                _signalBus.Fire(new WorkerFreeSignal {Worker = _workerFacade});
            }));
        }
    }
}
