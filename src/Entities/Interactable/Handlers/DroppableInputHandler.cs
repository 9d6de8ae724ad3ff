/*
 * While the target is droppable, a press queues a redrop task and, unless the hammer bonus has
 * started, cancels that bonus; in any other state the base input handler takes over. Hover input
 * is ignored.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.WorkerManager;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
    public class DroppableInputHandler : InputHandler
    {
        [Inject] private WorkerManager _workerManager;
        
        /// <summary>
        /// Empty override, so hover signals have no effect for this handler.
        /// </summary>
        protected override void OnInputOver(InputOverSignal signal)
        {
        }

        protected override void OnInputDown(InputDownSignal signal)
        {
            if (_droppableTarget != null && _droppableTarget.IsDroppableState())
            {
                if (CheckAbilityInput() && CheckGameObject(signal.GameObject))
                {
                    if (!_isStartHammerBonus)
                    {
                        _signalBus?.Fire(new CancelBonusSignal() {BonusType = BonusType.MultifunctionalHammer});
                    }
                    
                    _taskManager.TryPushRedropTask(_taskTarget);
                }
            }
            else
            {
                base.OnInputDown(signal);
            }
        }
    }
}
