/*
 * While the provider reports it is scary and the timer allows, scares at most one worker standing
 * within the provider's radius of its position.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Helpers;
using Game.Managers.WorkerManager;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
  public class ScaryHandler : ITickable
  {
    private readonly WorkerManager _workerManager;
    private readonly IScaryProvider _scaryProvider;
    private readonly Timer _timer = new Timer(0.1f);

    public ScaryHandler(WorkerManager workerManager, IScaryProvider scaryProvider)
    {
      _workerManager = workerManager;
      _scaryProvider = scaryProvider;
    }

    public void Tick()
    {
      if (_scaryProvider.IsScary() && _timer.Tick())
      {
        foreach (var worker in _workerManager.GetAllWorkers())
        {
          // Positions are compared as Vector2, dropping z; the loop stops at the first worker in
          // range, in GetAllWorkers order.
          if (Vector2.Distance(worker.GetGameObject().transform.position, _scaryProvider.GetScaryPosition()) <=
              _scaryProvider.GetScaryRadius())
          {
            worker.Scary();
            break;
          }
        }
      }
    }
  }
}
