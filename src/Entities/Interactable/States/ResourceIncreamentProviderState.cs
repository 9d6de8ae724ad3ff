/*
 * Serves as a droppable target whose worker pipeline accepts only facades whose worker type is
 * Worker. For such a worker it sets the task to Preparing, moves to the task's target, marks it
 * waiting, waits for the other workers, sets it to Running and then interacts with the target. The
 * interaction time and type come from the target's balance settings, not from this state's own
 * settings.
 */
using Game.Managers.WorkerManager;
using Game.Systems.AISystem;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.AISystem.Tasks;
using UnityEngine;
using Zenject;
using Game.Effects;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.AudioManager;
using Game.Managers.GameManager;
using Game.Managers.TaskManager;
using Game.UI.Hint;
using PathCreation;

namespace Game.Entities.Interactable.States
{
    using Task = Managers.TaskManager.Task;

    public class ResourceIncreamentProviderState : BaseState, IDroppableTarget
    {
        [Inject]
        private readonly AIFunctionTask.Factory _aiFunctionTaskFactory;

        [Inject]
        private readonly AIInteractTask.Factory _aiInteractTaskFactory;

        [Inject]
        private readonly AIMoveToObjectTask.Factory _aiMoveToObjectTaskFactory;

        [Inject]
        private readonly AISecondaryInteractTask.Factory _aiSecondaryInteractTaskFactory;

        [Inject]
        private readonly AIWaitForOtherWorkers.Factory _aiWaitingForOtherWorkersFactory;

        [Inject]
        private readonly AIWaitWhileBusyTask.Factory _aiWaitWhileBusyTaskFactory;

        [Inject]
        private readonly AIWaitAndFunction.Factory _aiWaitAndFunctionFactory;

        [Inject]
        private readonly TaskManager _taskManager;

        public bool IsDroppableState()
        {
            return true;
        }

        public override bool IsProvideCustomPipeline()
        {
            return true;
        }

        public override void ProvisionCustomPipeline(AIController aiController, Task task, IAIFacade aiFacade, float multiplier, bool isPrimaryMode)
        {
            if ((aiFacade as IWorker)?.GetWorkerType() == EWorkerType.Cloud)
                return;

            // A facade that is not an IWorker yields null here, which is not Worker, so it also
            // returns without queuing anything.
            if ((aiFacade as IWorker)?.GetWorkerType() != EWorkerType.Worker)
                return;
            
            // Preparing is set immediately when the pipeline is built. The later statuses are set
            // through function tasks when the worker reaches them.
            _taskManager.SetTaskStatus(task, ETaskStatus.Preparing);

            aiController.PushTask(_aiMoveToObjectTaskFactory.Create(task.GetTarget().GetGameObject(), 0, false));
            
            aiController.PushTask(_aiFunctionTaskFactory.Create(x =>
            {
                _taskManager.SetTaskStatus(task, ETaskStatus.WaitingOthers);
            }));
            aiController.PushTask(_aiWaitingForOtherWorkersFactory.Create(task));
            aiController.PushTask(_aiFunctionTaskFactory.Create(x =>
            {
                _taskManager.SetTaskStatus(task, ETaskStatus.Running);
            }));
                
            // The InteractionType enum is passed as its numeric value cast to float.
            aiController.PushTask(_aiInteractTaskFactory.Create(task.GetTarget().GetBalanceSettings().InteractionTime,
                (float) task.GetTarget().GetBalanceSettings().InteractionType,
                task.GetTarget(),
                aiFacade, task));
        }
    }
}
