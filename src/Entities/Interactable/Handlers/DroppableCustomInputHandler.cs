/*
 * Moves task creation for a droppable target from the input-down signal to the input pre-down
 * signal, and acts only while a worker of the target's own type is being dragged. A successful
 * push ends the drag at once. A failed push sets _cancelDrag, and the next input-up signal ends
 * the drag instead. The extra subscriptions are added in Initialize and removed in OnDestroy.
 */
using Game.Entities.Worker;
using Game.Entities.Worker.Signals;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.InputManager;
using Game.UI.Windows.TutorialWindow;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
    public class DroppableCustomInputHandler : InputHandler
    {
        /// <summary>
        /// Set when a push fails on pre-down; cleared by OnInputUp after it fires the drop signal.
        /// </summary>
        private bool _cancelDrag;
        
        protected override void Initialize()
        {
            base.Initialize();

            _signalBus?.Subscribe<InputPreDownSignal>(OnInputPreDown);
            _signalBus?.Subscribe<InputUpSignal>(OnInputUp);
        }

        /// <summary>
        /// Left empty so the base handler's input-down behaviour does not run; all work happens in
        /// OnInputPreDown.
        /// </summary>
        protected override void OnInputDown(InputDownSignal signal)
        {
        }
        
        private void OnInputPreDown(InputPreDownSignal signal)
        {
            if (CheckAbilityInput() || _windowManager.GetWindow<TutorialWindow>().IsShowing())
            {
                if (CheckGameObject(signal.GameObject))
                {
                    // Requires a droppable target in its droppable state and an active drag of a
                    // matching worker.
                    if (_droppableTarget != null && _droppableTarget.IsDroppableState() && _isDraged)
                    {
                        // When a task already exists for the target nothing happens and the drag
                        // is left as it is.
                        if (_taskManager.CheckTaskNotDuplicated(_taskTarget))
                        {
                            if (_taskManager.TryPushTask(_taskTarget, true))
                            {
                                _signalBus?.Fire(new WorkerDropedSignal());
                                return;
                            }

                            _cancelDrag = true;
                        }
                    }
                }
            }
        }
        
        private void OnInputUp(InputUpSignal signal)
        {
            if (_cancelDrag)
            {
                _signalBus?.Fire(new WorkerDropedSignal());
                _cancelDrag = false;
            }
        }

        protected override void OnWorkerDraged(WorkerDragedSignal signal)
        {
            // A facade that is not a WorkerFacade yields null here.
            var signalFacadeWorkerType = (signal.Facade as WorkerFacade)?.GetWorkerType();
            var localWorkerType = _taskTarget.GetWorkerType();
            
            if (signalFacadeWorkerType == localWorkerType)
            {
                // Only ever sets the flag; a dragged worker of another type leaves it unchanged.
                _isDraged = true;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _signalBus?.Unsubscribe<InputPreDownSignal>(OnInputPreDown);
            _signalBus?.Unsubscribe<InputUpSignal>(OnInputUp);
        }
    }
}
