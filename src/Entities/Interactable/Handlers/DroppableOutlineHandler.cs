/*
 * Adds a drag-time outline for droppable targets on top of the OutlineHandler base. It records
 * whether the dragged worker has the type named in the balance settings. While the target is
 * droppable, it shows green or red only during such a drag; otherwise it falls back to the base
 * outline.
 */
using Game.Effects.FXOutline;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker;
using Game.Entities.Worker.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
    public class DroppableOutlineHandler : OutlineHandler
    {
        /// <summary>
        /// True only between a drag of a matching worker type and the next drop.
        /// </summary>
        private bool _isDragedAvailableWorker;

        public DroppableOutlineHandler(
            SignalBus signalBus
            , IOutlineProvider outlineProvider
            , FXOutlineManager outlineManager
            , IBalanceSettingsProvider balanceSettingsProvider
            , ResourceManager resourceManager
            , WorkerManager workerManager
            , TaskManager taskManager
            , [InjectOptional] IDroppableTarget droppableTarget) 
            : base(
                signalBus: signalBus
                , outlineProvider: outlineProvider
                , outlineManager: outlineManager
                , balanceSettingsProvider: balanceSettingsProvider
                , resourceManager: resourceManager
                , workerManager: workerManager
                , taskManager: taskManager
                , droppableTarget: droppableTarget)
        {
        }
        
        public override void OnWorkerDraged(WorkerDragedSignal signal)
        {
            // The direct cast expects the signal's facade to be a WorkerFacade and throws
            // otherwise; the flag is set before the base call, so anything that call triggers sees
            // the new value.
            _isDragedAvailableWorker = _balanceSettingsProvider.GetBalanceSettings().WorkerType 
                                     == ((WorkerFacade)signal.Facade).GetWorkerType();
            base.OnWorkerDraged(signal);
        }

        public override void OnWorkerDroped(WorkerDropedSignal signal)
        {
            _isDragedAvailableWorker = false;
            base.OnWorkerDroped(signal);
        }

        protected override void CheckOutline()
        {
            if (IsDroppableTarget())
            {
                if (_isDraged && _isDragedAvailableWorker && _outlineProvider.IsShowingOutline())
                {
                    // Green needs room for another worker and enough resources: 2 workers with a
                    // limit of 3 and resources available gives green, while 3 of 3 gives red. A
                    // target that is not an IWorkerHandlerProvider yields a null count, the
                    // comparison is false and the outline is red.
                    _outlineManager.Show(_outlineProvider
                        , (_droppableTarget as IWorkerHandlerProvider)?.GetCurrentWorkerCount() 
                          < _balanceSettingsProvider.GetBalanceSettings().WorkerCount && _isResourcesAvailable 
                            ? FXOutline.EOutlineType.Green 
                            : FXOutline.EOutlineType.Red);
                }
                else
                {
                    _outlineManager.Hide(_outlineProvider);
                }
            }
            else
            {
                base.CheckOutline();
            }
        }

        private bool IsDroppableTarget()
        {
            return _droppableTarget != null && _droppableTarget.IsDroppableState();
        }
    }
}
