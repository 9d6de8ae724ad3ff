/*
 * Decides, for one interactable object, whether an outline is shown and in which colour, by
 * keeping a set of boolean conditions current from signal-bus events. The constructor subscribes
 * every handler, Dispose removes the same subscriptions, and Initialize seeds the path and worker
 * flags before the first evaluation. Each event handler updates at most its own flag and then
 * calls CheckOutline, which combines the flags with the provider's own showing and light state.
 * Subclasses override CheckOutline and CheckWorkerAvailable to change the rule while reusing the
 * same event wiring.
 */
using System;
using Game.Effects.FXOutline;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.Signals;
using Game.Entities.Worker.Signals;
using Game.Managers.BonusManager.Signals;
using Game.Managers.PathFinding.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Game.Managers.WorkerManager;
using Game.Managers.WorkerManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
  public class OutlineHandler : IInitializable, IDisposable
  {
    protected readonly IBalanceSettingsProvider _balanceSettingsProvider;
    protected readonly IDroppableTarget _droppableTarget;

    protected readonly FXOutlineManager _outlineManager;
    protected readonly IOutlineProvider _outlineProvider;

    private readonly ResourceManager _resourceManager;
    protected readonly SignalBus _signalBus;
    protected readonly TaskManager _taskManager;
    protected readonly WorkerManager _workerManager;

    /// <summary>
    /// Condition flags read by CheckOutline; all start false, so nothing is outlined until signals
    /// or Initialize set them, and resources count as unavailable until a resources signal says
    /// otherwise.
    /// </summary>
    protected bool _isDraged;
    protected bool _isPathAvailable;
    protected bool _isResourcesAvailable;
    protected bool _isTaskCreated;
    protected bool _isWorkerAvailable;
    protected bool _isWorkerPathAvailable;

    public OutlineHandler(SignalBus signalBus, IOutlineProvider outlineProvider, FXOutlineManager outlineManager,
      IBalanceSettingsProvider balanceSettingsProvider, ResourceManager resourceManager,
      WorkerManager workerManager, TaskManager taskManager, [InjectOptional] IDroppableTarget droppableTarget = null)
    {
      _balanceSettingsProvider = balanceSettingsProvider;
      _droppableTarget = droppableTarget;

      _signalBus = signalBus;
      _outlineProvider = outlineProvider;
      _outlineManager = outlineManager;

      _resourceManager = resourceManager;
      _workerManager = workerManager;
      _taskManager = taskManager;

      // Subscribing in the constructor rather than in Initialize lets signals fired before
      // Initialize already update the flags; the |= in Initialize keeps an earlier true path
      // value.
      _signalBus.Subscribe<PathAviabilityChangedSignal>(OnPathAviabilityChanged);
      _signalBus.Subscribe<ResourcesAviabilityChangedSignal>(OnResourcesAviabilityChanged);
      _signalBus.Subscribe<StateChangedSignal>(OnStateChanged);
      _signalBus.Subscribe<InteractionFinishedSignal>(OnInteractionFinished);
      _signalBus.Subscribe<ResourceChangedSignal>(OnResourceChanged);
      _signalBus.Subscribe<PathChangedSignal>(OnPathChanged);
      _signalBus.Subscribe<TaskRemovedSignal>(OnTaskRemoved);
      _signalBus.Subscribe<TaskCreatedSignal>(OnTaskCreated);
      _signalBus.Subscribe<WorkerBusySignal>(OnWorkerBusy);
      _signalBus.Subscribe<WorkerFreeSignal>(OnWorkerFree);
      _signalBus.Subscribe<WorkerCreatedSignal>(OnWorkerCreated);
      _signalBus.Subscribe<WorkerDragedSignal>(OnWorkerDraged);
      _signalBus.Subscribe<WorkerDropedSignal>(OnWorkerDroped);
      _signalBus.Subscribe<LightChangeSignal>(LightStatus);
    }

    public virtual void Dispose()
    {
      _signalBus?.Unsubscribe<PathAviabilityChangedSignal>(OnPathAviabilityChanged);
      _signalBus?.Unsubscribe<ResourcesAviabilityChangedSignal>(OnResourcesAviabilityChanged);
      _signalBus?.Unsubscribe<StateChangedSignal>(OnStateChanged);
      _signalBus?.Unsubscribe<InteractionFinishedSignal>(OnInteractionFinished);
      _signalBus?.Unsubscribe<ResourceChangedSignal>(OnResourceChanged);
      _signalBus?.Unsubscribe<PathChangedSignal>(OnPathChanged);
      _signalBus?.Unsubscribe<TaskRemovedSignal>(OnTaskRemoved);
      _signalBus?.Unsubscribe<TaskCreatedSignal>(OnTaskCreated);
      _signalBus?.Unsubscribe<WorkerBusySignal>(OnWorkerBusy);
      _signalBus?.Unsubscribe<WorkerFreeSignal>(OnWorkerFree);
      _signalBus?.Unsubscribe<WorkerCreatedSignal>(OnWorkerCreated);
      _signalBus?.Unsubscribe<WorkerDragedSignal>(OnWorkerDraged);
      _signalBus?.Unsubscribe<WorkerDropedSignal>(OnWorkerDroped);
      _signalBus?.Unsubscribe<LightChangeSignal>(LightStatus);
    }

    /// <summary>
    /// Path is available when the provider does not check paths or a path signal before Initialize
    /// said so. Worker flags start true, so the first outline depends only on path, resources,
    /// light and task state until a worker signal arrives.
    /// </summary>
    public virtual void Initialize()
    {
      _isPathAvailable |= !_outlineProvider.IsCheckPath();
      _isWorkerAvailable = true;
      _isWorkerPathAvailable = true;
      CheckOutline();
    }

    public virtual void OnWorkerDraged(WorkerDragedSignal signal)
    {
      _isDraged = true;
      CheckOutline();
    }

    public virtual void OnWorkerDroped(WorkerDropedSignal signal)
    {
      _isDraged = false;
      CheckOutline();
    }

    public void OnPathAviabilityChanged(PathAviabilityChangedSignal signal)
    {
      // Work happens only when the flag changes. When the provider does not check paths, the
      // stored value stays true whatever the signal says: IsCheckPath false with Flag false still
      // stores true.
      if (_isPathAvailable != signal.Flag)
      {
        _isPathAvailable = !_outlineProvider.IsCheckPath() || signal.Flag;
        CheckOutline();
      }
    }

    public void OnResourcesAviabilityChanged(ResourcesAviabilityChangedSignal signal)
    {
      if (_isResourcesAvailable != signal.Flag)
      {
        _isResourcesAvailable = signal.Flag;
        CheckOutline();
      }
    }

    public void OnResourceChanged(ResourceChangedSignal signal)
    {
      CheckOutline();
    }

    public void OnPathChanged(PathChangedSignal signal)
    {
      // Player-type objects skip the path-home check, so their worker path flag keeps the true
      // value Initialize set.
      if (GetWorkerType() != EWorkerType.Player) CheckWorkerPathAvailable();

      CheckOutline();
    }

    public void OnStateChanged(StateChangedSignal signal)
    {
      CheckOutline();
    }

    public void OnInteractionFinished(InteractionFinishedSignal signal)
    {
      // Re-evaluates first, then forces a hide while this object's task exists; this matters for
      // subclasses whose CheckOutline ignores the task flag.
      CheckOutline();
      if (_isTaskCreated)
      {
        _outlineManager.Hide(_outlineProvider);
      }
    }

    public void OnWorkerCreated(WorkerCreatedSignal signal)
    {
      CheckWorkerAvailable(signal.Worker.GetWorkerType());
    }

    public void OnWorkerBusy(WorkerBusySignal signal)
    {
      CheckWorkerAvailable(signal.Worker.GetWorkerType());
    }

    public void OnWorkerFree(WorkerFreeSignal signal)
    {
      CheckWorkerAvailable(signal.Worker.GetWorkerType());
    }

    public void OnTaskRemoved(TaskRemovedSignal signal)
    {
      // Only this object's own task clears the flag, but worker availability is rechecked for
      // every removed task, using that task target's worker type; CheckWorkerAvailable ignores
      // types other than this object's.
      if (signal.Task.GetTarget() == _outlineProvider)
      {
        _isTaskCreated = false;
      }

      CheckWorkerAvailable(signal.Task.GetTarget().GetWorkerType());
    }

    public void OnTaskCreated(TaskCreatedSignal signal)
    {
      if (signal.Task.GetTarget() == _outlineProvider)
      {
        _isTaskCreated = true;
        CheckOutline();
      }
    }

    protected virtual void CheckOutline()
    {
      // Explicit cast, so the provider has to implement IInteractableTarget or this throws
      // InvalidCastException.
      var lightStatus = ((IInteractableTarget) _outlineProvider).IsLightAvailable();

      // Every condition must hold for any outline; resources only choose the colour, green when
      // available and red otherwise, so an object lacking resources is still outlined in red.
      if (_isPathAvailable &&
          _outlineProvider.IsShowingOutline() &&
          !_isTaskCreated &&
          !_isDraged &&
          _isWorkerAvailable &&
          _isWorkerPathAvailable &&
          lightStatus
         )
      {
        if (_isResourcesAvailable)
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

    private void LightStatus()
    {
      CheckOutline();
    }

    /// <summary>
    /// Player objects never change the worker flag. Odysseus-type objects ask HasFreeWorkers and
    /// every other type asks HasWorkers, both with the balance worker count; signals for other
    /// worker types are ignored.
    /// </summary>
    protected virtual void CheckWorkerAvailable(EWorkerType worker)
    {
      if (GetWorkerType() == EWorkerType.Player) return;

      if (GetWorkerType() != EWorkerType.Odysseus)
      {
        if (worker == GetWorkerType())
        {
          _isWorkerAvailable = _workerManager.HasWorkers(GetWorkerType(), GetWorkerCount());
          CheckOutline();
        }
      }
      else
      {
        if (worker == GetWorkerType())
        {
          _isWorkerAvailable = _workerManager.HasFreeWorkers(GetWorkerType(), GetWorkerCount());
          CheckOutline();
        }
      }
    }

    private void CheckWorkerPathAvailable()
    {
      // The provider is cast with as, so one that is not an ITaskTarget is passed as null.
      _isWorkerPathAvailable = _taskManager.CheckWorkerPathHomeAvailable(_outlineProvider as ITaskTarget);
    }

    protected EWorkerType GetWorkerType()
    {
      // Falls back to the Worker type, and to a count of 1 below, when there is no settings
      // provider or no settings.
      return _balanceSettingsProvider?.GetBalanceSettings()?.WorkerType ?? EWorkerType.Worker;
    }

    protected virtual int GetWorkerCount()
    {
      return _balanceSettingsProvider?.GetBalanceSettings()?.WorkerCount ?? 1;
    }
  }
}
