/*
 * Gives a large object fixed stand positions for two workers and builds the task sequence they
 * follow to work it together. Slot offsets from InteractPositionSettings are added to the object's
 * world position. ProvisionCustomPipeline queues tasks so each worker becomes visible, walks to
 * its slot, marks the shared task as waiting and waits for the others. The primary worker then
 * marks the task running and does the main interaction, while a helper does the secondary one.
 */
using System.Collections.Generic;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Settings;
using Game.Helpers;
using Game.Managers.WorkerManager;
using Game.Systems.AISystem.Tasks;
using Game.Managers.TaskManager;
using Game.Systems.AISystem;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States
{
    public class BigObjectState : BaseState, IWorkerPositionProvider
    {
        [Inject] private readonly AIFunctionTask.Factory _aiFunctionTaskFactory;
        [Inject] private readonly AIInteractTask.Factory _aiInteractTaskFactory;
        [Inject] private readonly AIMoveToPositionTask.Factory _aiMoveToPositionTaskFactory;
        [Inject] private readonly AISecondaryInteractTask.Factory _aiSecondaryInteractTaskFactory;
        [Inject] private readonly AIWaitForOtherWorkers.Factory _aiWaitingForOtherWorkersFactory;
        [Inject] private readonly TaskManager _taskManager;
        
        public InteractPositionSettings InteractPositionSettings;

        /// <summary>
        /// Index 0 is the primary slot and 1 the helper slot, and the index must exist in
        /// Positions. Example: an offset of (1,0,0) on an object at (5,2,0) gives (6,2,0).
        /// </summary>
        public Vector3 GetWorkerPosition(int number)
        {
            return InteractPositionSettings.Positions[number] + transform.position;
        }

        /// <summary>
        /// The slot the worker takes for its current task, as in ProvisionCustomPipeline: the
        /// first assigned worker stands on slot 0, a helper on slot 1.
        /// </summary>
        public Vector3 GetWorkerPosition(IWorker worker)
        {
            // A worker with no current task is treated as primary and gets slot 0.
            var task = worker.GetCurrentTask();
            return GetWorkerPosition(task == null || task.IsFirstWorkerAssigned(worker) ? 0 : 1);
        }

        public Vector3[] GetWorkerPositions()
        {
            List<Vector3> positions = new List<Vector3>();

            // A null Positions list yields an empty array instead of an exception.
            InteractPositionSettings.Positions?.ForEach(x => positions.Add(x + transform.position));

            return positions.ToArray();
        }

        /// <summary>
        /// Signals that this state supplies its own task sequence through ProvisionCustomPipeline.
        /// </summary>
        public override bool IsProvideCustomPipeline()
        {
            return true;
        }

        public override void ProvisionCustomPipeline(AIController aiController, Task task, IAIFacade aiFacade, float multiplier, bool isPrimaryMode)
        {
            aiController.PushTask(_aiFunctionTaskFactory.Create(facade => { facade.GetViewController().SetVisibility(true); }));
            aiController.PushTask(_aiMoveToPositionTaskFactory.Create(GetWorkerPosition(isPrimaryMode ? 0 : 1), 0, false));
            aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
            {
                // Status changes are wrapped in function tasks, so they run when the worker
                // reaches that step rather than when the pipeline is built.
                _taskManager.SetTaskStatus(task, ETaskStatus.WaitingOthers);
            }));
            aiController.PushTask(_aiWaitingForOtherWorkersFactory.Create(task));
            if (isPrimaryMode)
            {
                aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    _taskManager.SetTaskStatus(task, ETaskStatus.Running);
                }));
                
                // Both branches read the duration and the interaction type from the target's
                // balance settings, with the type cast from its enum to float.
                aiController.PushTask(_aiInteractTaskFactory.Create(task.GetTarget().GetBalanceSettings().InteractionTime, (float) task.GetTarget().GetBalanceSettings().InteractionType,
                    task.GetTarget(), aiFacade, task));
            }
            else
            {
                aiController.PushTask(_aiSecondaryInteractTaskFactory.Create(task.GetTarget().GetBalanceSettings().InteractionTime,
                    (float) task.GetTarget().GetBalanceSettings().InteractionType, task.GetTarget(), aiFacade, task));
            }
        }
    }
}
