/*
 * Outline rule for buildings: the base availability flags decide visibility, without the light
 * state, and the outline is always gold, never green or red. Holding a ToolBox shows the outline
 * even when resources are unavailable.
 */
using Game.Effects.FXOutline;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
  public class WorkerBuildingOutlineHandler : OutlineHandler
  {
    /// <summary>
    /// Keeps its own reference to the same ResourceManager passed to the base, whose copy is
    /// private.
    /// </summary>
    private ResourceManager _resourceManager;

    public WorkerBuildingOutlineHandler(SignalBus signalBus, IOutlineProvider outlineProvider,
      FXOutlineManager outlineManager, IBalanceSettingsProvider balanceSettingsProvider,
      ResourceManager resourceManager,
      WorkerManager workerManager, TaskManager taskManager, [InjectOptional] IDroppableTarget droppableTarget = null) :
      base(signalBus, outlineProvider, outlineManager, balanceSettingsProvider, resourceManager, workerManager,
        taskManager,
        droppableTarget)
    {
      _resourceManager = resourceManager;
    }

    protected override void CheckOutline()
    {
      if (
        _isPathAvailable &&
        _outlineProvider.IsShowingOutline() &&
        !_isTaskCreated &&
        !_isDraged &&
        _isWorkerAvailable &&
        _isWorkerPathAvailable
      )
      {
        // Without resources the outline is hidden first, then shown again below if at least one
        // ToolBox is held, so the ToolBox check overrides the hide.
        if (_isResourcesAvailable)
        {
          _outlineManager.Show(_outlineProvider, FXOutline.EOutlineType.Gold);
        }
        else
        {
          _outlineManager.Hide(_outlineProvider);
        }
        if (_resourceManager.HasResource(EResourceType.ToolBox, 1))
        {
          _outlineManager.Show(_outlineProvider, FXOutline.EOutlineType.Gold);
        } 
        return;
        }
        
      else
      {
        _outlineManager.Hide(_outlineProvider);
      }
    }
  }
}
