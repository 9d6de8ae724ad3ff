/*
 * Chooses the outline colour for a building target from flags kept by the OutlineHandler base
 * class and from the shared resource stock. CheckOutline shows an outline only when path and
 * worker path are open, a worker is available, outlining is on, no task exists and nothing is
 * being dragged; otherwise it hides it.
 */
using Game.Effects.FXOutline;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
    public class BuildingOutlineHandler : OutlineHandler
    {
        /// <summary>
        /// Supplies IsSpotState, which picks green over gold when resources suffice.
        /// </summary>
        protected readonly IStateController _stateController;

        private ResourceManager _resourceManager;
        
        public BuildingOutlineHandler(
            SignalBus signalBus,
            IOutlineProvider outlineProvider,
            FXOutlineManager outlineManager,
            IBalanceSettingsProvider balanceSettingsProvider,
            ResourceManager resourceManager,
            WorkerManager workerManager,
            TaskManager taskManager,
            [InjectOptional] IDroppableTarget droppableTarget,
            IStateController stateController
        ) : base(
            signalBus: signalBus,
            outlineProvider: outlineProvider,
            outlineManager: outlineManager,
            balanceSettingsProvider: balanceSettingsProvider,
            resourceManager: resourceManager,
            workerManager: workerManager,
            taskManager: taskManager,
            droppableTarget: droppableTarget)
        {
            _stateController = stateController;
            _resourceManager = resourceManager;
        }

        protected override void CheckOutline()
        {
            // Every condition must hold; failing any one hides the outline regardless of
            // resources.
            if (_isPathAvailable && _outlineProvider.IsShowingOutline() && !_isTaskCreated
                &&!_isDraged && _isWorkerAvailable && _isWorkerPathAvailable)
            {
                // Resources present gives green in the spot state and gold otherwise; resources
                // missing gives red.
                if (_isResourcesAvailable)
                {
                    if (_stateController.IsSpotState())
                    {
                        _outlineManager.Show(_outlineProvider, FXOutline.EOutlineType.Green);
                    }
                    else {
                        _outlineManager.Show(_outlineProvider, FXOutline.EOutlineType.Gold);
                    }
                }
                else
                {
                    _outlineManager.Show(_outlineProvider, FXOutline.EOutlineType.Red);
                }
                
                // Checked after the colour choice, so with at least one ToolBox in stock a gold
                // Show call follows whatever colour was shown above, red included.
                if (_resourceManager.HasResource(EResourceType.ToolBox, 1))
                {
                    _outlineManager.Show(_outlineProvider, FXOutline.EOutlineType.Gold);
                }
            }
            else
            {
                _outlineManager.Hide(_outlineProvider);
            }
        }
    }
}
