/*
 * Implements a hold-type button that workers press together. It supplies its own AI pipeline: make
 * the worker visible, walk it to the button, flag the task as waiting, wait for the other workers,
 * then press. In primary mode it also cancels tasks on other clamped buttons, marks the task as
 * waiting for cancel, sets this button busy and spawns a cancel button for it. Press subscribers
 * fire when pressing starts and Cancel subscribers when it finishes. Availability also requires
 * the Empty state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Interactable.Interfaces;
using Game.Helpers;
using Game.Managers.CancelManager;
using Game.Managers.TaskManager;
using Game.Systems.AISystem;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.AISystem.Tasks;
using Game.UI.CancelButton;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable
{
    public class ClampedButtonController : ButtonController, IProducingProvider
    {
        public enum EState
        {
            Empty,
            Busy
        }

        [Inject] private readonly AIFunctionTask.Factory _aiFunctionTaskFactory;
        [Inject] private readonly AIInteractTask.Factory _aiInteractTaskFactory;
        [Inject] private readonly AIMoveToObjectTask.Factory _aiMoveToObjectTaskFactory;
        [Inject] private readonly AISecondaryInteractTask.Factory _aiSecondaryInteractTaskFactory;
        [Inject] private readonly AIWaitForOtherWorkers.Factory _aiWaitingForOtherWorkersFactory;
        [Inject] private readonly AIWaitWhileBusyTask.Factory _aiWaitWhileBusyTaskFactory;
        [Inject] private readonly AIPressingButtonTask.Factory _aiPressingButtonTaskFactory;
        [Inject] private readonly CancelButtonManager _cancelButtonManager;
        public List<Action<IButton>> Cancel = new List<Action<IButton>>();

        private EState _currentEState;

        /// <summary>
        /// Adds a cancel subscriber once; a delegate already in the list is not added again.
        /// </summary>
        public void SubscrubeCancel(Action<IButton> action)
        {
            if (!Cancel.Contains(action))
            {
                Cancel.Add(action);
            }
        }

        public override ECancelCommandType GetCancelType()
        {
            return ECancelCommandType.Hold;
        }

        public override bool IsProvideCustomPipeline()
        {
            return true;
        }

        /// <summary>
        /// Builds one worker's task sequence for this button. The first step makes the worker's
        /// view visible before it moves to this object at distance 0.
        /// </summary>
        public override void ProvisionCustomPipeline(AIController aiController, Task task, IAIFacade aiFacade,
            float multiplier, bool isPrimaryMode)
        {
            aiController.PushTask(_aiFunctionTaskFactory.Create(facade => { facade.GetViewController().SetVisibility(true); }));
            aiController.PushTask(_aiMoveToObjectTaskFactory.Create(GetGameObject(), 0, false));
            aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
            {
                // Flags the shared task as waiting for others, to match the wait step pushed next.
                _taskManager.SetTaskStatus(task, ETaskStatus.WaitingOthers);
            }));
            aiController.PushTask(_aiWaitingForOtherWorkersFactory.Create(task));
            if (isPrimaryMode)
            {
                aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                    {
                        // Cancels every current task whose target is a clamped button other than
                        // this one. This happens before this button is marked busy and its cancel
                        // button is spawned.
                        _taskManager.GetCurrentTasks()
                            .Where(x => x.GetTarget() is ClampedButtonController).Select(x =>
                                x.GetTarget() as ClampedButtonController)
                            .Where(x => x != this).ForEach(x => { _taskManager.TryCancelTask(x, true); });
                        _taskManager.SetTaskStatus(task, ETaskStatus.WaitingCancel);
                        SetBusy();
                        _cancelButtonManager.Spawn(this);
                    }));
                aiController.PushTask(_aiPressingButtonTaskFactory.Create(this, this));
            }
            else
            {
                // Secondary workers skip the busy state and cancel-button setup and go straight to
                // pressing.
                aiController.PushTask(_aiPressingButtonTaskFactory.Create(this, this));
            }
        }

        public override void OnInteractionStarted()
        {
            SendFsmEvent("ON_INTERACTION_STARTED");
            // Unlike the base class, subscribers fire when pressing starts rather than when it
            // finishes. State 1 is held until the finish sets it back to 0.
            SetState(1);
            Press?.ForEach(x => { x?.Invoke(this); });
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            SendFsmEvent("ON_INTERACTION_FINISHED");
            SetState(0);
            // Notifies Cancel subscribers instead of Press ones. It does not call the base, so the
            // base's Complete and Return logic plays no part here.
            Cancel?.ForEach(x => { x?.Invoke(this); });
        }

        /// <summary>
        /// Combines base availability with occupancy, so a Busy button is never offered.
        /// </summary>
        public override bool IsAvailable()
        {
            return base.IsAvailable() && IsEmpty();
        }

        public override bool IsAvailableBonus()
        {
            return false;
        }

        public bool IsBusy()
        {
            return _currentEState == EState.Busy;
        }

        public bool IsEmpty()
        {
            return _currentEState == EState.Empty;
        }

        public void SetBusy()
        {
            _currentEState = EState.Busy;
        }

        public void SetEmpty()
        {
            _currentEState = EState.Empty;
        }

        /// <summary>
        /// Has an empty body, so moving to the end state does nothing for this button.
        /// </summary>
        public override void ToEndState()
        {
        }
    }
}
