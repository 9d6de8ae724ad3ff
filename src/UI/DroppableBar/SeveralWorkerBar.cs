/*
 * A DroppableBar variant with its own pool and a Cancel override that cancels a worker's task
 * depending on worker count and progress.
 */
#region NAMESPACES

using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Managers.WorkerManager;
using Zenject;

#endregion

namespace Game.UI.DroppableBar
{
  public class SeveralWorkerBar : Game.UI.DroppableBar.DroppableBar
  {
    public class Pool : MonoMemoryPool<BaseState, SeveralWorkerBar>
    {
      protected override void Reinitialize(BaseState state, SeveralWorkerBar item)
      {
        base.Reinitialize(state, item);
        item.Reinitialize(state);
      }

      protected override void OnDespawned(SeveralWorkerBar item)
      {
        base.OnDespawned(item);
        item.Despawned();
      }
    }

    protected override void Cancel(Game.Entities.Interactable.States.BaseState target)
    {
      if (target is IWorkerHandlerProvider wh)
      {
        if (target is IProgressProvider progress)
        {
          IWorker worker = wh?.GetWorker();
          // With one worker the task is cancelled only below half progress, so 0.3 cancels and 0.7
          // does not; two or more workers cancel at any progress, and zero workers never do.
          if ((wh != null && wh.GetCurrentWorkerCount() == 1 && progress != null &&
               progress.GetCurrentProgress() < 0.5f) ||
              (wh != null && wh.GetCurrentWorkerCount() > 1))
          {
            worker?.CancelTask();
          }
        }
      }
    }
  }
}
