/*
 * Outlines a droppable producing target in green when a worker could be sent there, and otherwise
 * defers to the OutlineHandler base. It keeps one extra flag: whether the target is reachable from
 * the building for the worker type in the balance settings. That flag is recomputed on every path
 * change signal, which also refreshes the outline. While droppable, it reports a worker count of
 * one to the base class.
 */
using Game.Effects.FXOutline;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.BuildingManager;
using Game.Managers.PathFinding.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
    public class DroppableProducingOutlineHandler : OutlineHandler
    {
        private readonly BuildingManager _buildingManager;

        /// <summary>
        /// Starts false, so no green outline appears before the first path change signal.
        /// </summary>
        private bool _isPathToHome;
        
        public DroppableProducingOutlineHandler(
            SignalBus signalBus
            , IOutlineProvider outlineProvider
            , FXOutlineManager outlineManager
            , IBalanceSettingsProvider balanceSettingsProvider
            , ResourceManager resourceManager
            , WorkerManager workerManager
            , TaskManager taskManager
            , [InjectOptional] IDroppableTarget droppableTarget
            , BuildingManager buildingManager
        ) : base(
            signalBus: signalBus
            , outlineProvider: outlineProvider
            , outlineManager: outlineManager
            , balanceSettingsProvider: balanceSettingsProvider
            , resourceManager: resourceManager
            , workerManager: workerManager
            , taskManager: taskManager
            , droppableTarget: droppableTarget)
        {
            _buildingManager = buildingManager;
        }

        /// <summary>
        /// The base setup runs first and the extra path subscription is added after it; Dispose
        /// removes it again.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            _signalBus?.Subscribe<PathChangedSignal>(OnPathAvailable);
        }        
        
        public override void Dispose()
        {
            base.Dispose();
            _signalBus?.Unsubscribe<PathChangedSignal>(OnPathAvailable);
        }

        protected override void CheckOutline()
        {
            if (IsDroppableTarget())
            {
                // Green requires every condition, including no active drag and fewer current
                // workers than the configured limit: 1 of 2 passes, 2 of 2 fails. A target that is
                // not an IWorkerHandlerProvider makes the count null and the comparison false.
                if (_outlineProvider.IsShowingOutline() && _isPathAvailable && !_isDraged 
                    && _isWorkerPathAvailable && _isPathToHome && _isWorkerAvailable
                    && (_droppableTarget as IWorkerHandlerProvider)?.GetCurrentWorkerCount() 
                    < _balanceSettingsProvider.GetBalanceSettings().WorkerCount)
                {
                    _outlineManager.Show(_outlineProvider, FXOutline.EOutlineType.Green);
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

        private void OnPathAvailable(PathChangedSignal signal)
        {
            // Both arguments are converted with as, so a provider or building that is not an
            // ITaskTarget is passed as null.
            _isPathToHome = _taskManager.CheckPathAvailableFromBuild(
                _outlineProvider as Managers.TaskManager.ITaskTarget,
                _buildingManager.GetBuildingForWorkerType(_balanceSettingsProvider.GetBalanceSettings().WorkerType) as Managers.TaskManager.ITaskTarget);
            CheckOutline();
        }
        
        private bool IsDroppableTarget()
        {
            return _droppableTarget != null && _droppableTarget.IsDroppableState();
        }
        
        /// <summary>
        /// While droppable, base logic that uses this count sees 1; otherwise the base count is
        /// used.
        /// </summary>
        protected override int GetWorkerCount()
        {
            return IsDroppableTarget() ? 1 : base.GetWorkerCount();
        }
    }
}
