/*
 * Pooled progress bar: each spawn for a task target moves it to the target's bar position, or else
 * to the target object's position, and empties its fill; despawn deactivates it.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Managers.TaskManager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.InteractionBar
{
  public class InteractionBar : MonoBehaviour
  {
    public Image Fill;

    private void Reinitialize(ITaskTarget target)
    {
      transform.position = (target as IProgressBarSettingsProvider)?.GetProgressBarPosition() ?? target.GetGameObject().transform.position;
      Fill.fillAmount    = 0;
    }
    
    public class Pool : MonoMemoryPool<ITaskTarget, InteractionBar>
    {
      protected override void Reinitialize(ITaskTarget taskTarget, InteractionBar item)
      {
        base.Reinitialize(taskTarget, item);
        // The reset runs on every spawn, so a reused bar never keeps the previous target's
        // position or fill.
        item.Reinitialize(taskTarget);
      }

      protected override void OnDespawned(InteractionBar item)
      {
        base.OnDespawned(item);
        item.gameObject.SetActive(false);
      }
    }
  }
}
