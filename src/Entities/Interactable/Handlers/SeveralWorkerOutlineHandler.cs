/*
 * Outline rule for objects served by several workers at once: the outline stays visible until the
 * assigned worker count reported by the worker handler provider reaches the balance worker count,
 * and an existing task does not hide it. Worker availability needs just one free worker of the
 * type, and the outline is re-evaluated when a CancelTask bonus stops. Light state is not
 * consulted.
 */
using Game.Effects.FXOutline;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
  public class SeveralWorkerOutlineHandler : OutlineHandler
  {
    /// <summary>
    /// Optional in the constructor but dereferenced on every CheckOutline, so it has to be
    /// supplied.
    /// </summary>
    private readonly IWorkerHandlerProvider _workerHandlerProvider;

    public SeveralWorkerOutlineHandler(SignalBus signalBus, IOutlineProvider outlineProvider,
      FXOutlineManager outlineManager, IBalanceSettingsProvider balanceSettingsProvider,
      ResourceManager resourceManager,
      WorkerManager workerManager, TaskManager taskManager, [InjectOptional] IDroppableTarget droppableTarget = null,
      IWorkerHandlerProvider workerHandlerProvider = null) :
      base(signalBus, outlineProvider, outlineManager, balanceSettingsProvider, resourceManager, workerManager,
        taskManager,
        droppableTarget)
    {
      _workerHandlerProvider = workerHandlerProvider;
    }

    protected override void CheckOutline()
    {
      if (_isPathAvailable &&
          _outlineProvider.IsShowingOutline() &&
          !_isDraged &&
          _isWorkerAvailable &&
          _isWorkerPathAvailable &&
          _workerHandlerProvider.GetCurrentWorkerCount() < GetWorkerCount())
      {
        // Green when no worker is assigned and resources are available, or when some are assigned,
        // since the outer test already guarantees room and a free worker. With a count of 3: 0
        // assigned and no resources gives red, 1 assigned gives green, 3 assigned hides.
        if ((_isResourcesAvailable && _workerHandlerProvider.GetCurrentWorkerCount() == 0) ||
            (_workerHandlerProvider.GetCurrentWorkerCount() > 0 &&
             _workerHandlerProvider.GetCurrentWorkerCount() < GetWorkerCount() && _isWorkerAvailable))
        {
          _outlineManager.Show(_outlineProvider, FXOutline.EOutlineType.Green);
        }
        else
        {
          _outlineManager.Show(_outlineProvider, FXOutline.EOutlineType.Red);
        }
      }
      else
      {
        _outlineManager.Hide(_outlineProvider);
      }
    }

    protected override void CheckWorkerAvailable(EWorkerType worker)
    {
      if (GetWorkerType() == EWorkerType.Player) return;

      if (worker == GetWorkerType())
      {
        _isWorkerAvailable = _workerManager.HasFreeWorkers(GetWorkerType(), 1);
        CheckOutline();
      }
    }

    private void OnStopBonus(StopBonusSignal signal)
    {
      if (signal.BonusType == BonusType.CancelTask)
      {
        CheckOutline();
      }
    }

    public override void Initialize()
    {
      base.Initialize();
      // Subscribed after the base evaluation, in Initialize rather than the constructor like the
      // base signals.
      _signalBus?.Subscribe<StopBonusSignal>(OnStopBonus);
    }

    public override void Dispose()
    {
      base.Dispose();
      _signalBus?.Unsubscribe<StopBonusSignal>(OnStopBonus);
    }
  }
}
