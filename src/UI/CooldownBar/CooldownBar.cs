/*
 * A pooled UI bar placed at a position supplied by a cooldown state; the pool resets it on spawn
 * and hides it on despawn, while an outside owner drives Fill.
 */
#region NAMESPACES

using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

#endregion

namespace Game.UI.CooldownBar
{
  public class CooldownBar : MonoBehaviour
  {
    public Image Fill;

    private Vector3 _mainVector;

    private void Reinitialize(IProgressBarSettingsProvider state)
    {
      _mainVector = state.GetRoundProgressBarPosition();

      // Reset so a reused bar starts empty.
      Fill.fillAmount = 0.0f;
      transform.position = _mainVector;
    }

    public void Show()
    {
      gameObject.SetActive(true);
      // Restores the spawn-time position each time the bar is shown again.
      transform.position = _mainVector;
    }

    public void Hide()
    {
      gameObject.SetActive(false);
    }

    public class Pool : MonoMemoryPool<CooldownState, CooldownBar>
    {
      protected override void Reinitialize(CooldownState state, CooldownBar item)
      {
        base.Reinitialize(state, item);
        item.Reinitialize(state);
      }

      protected override void OnDespawned(CooldownBar item)
      {
        base.OnDespawned(item);
        item.Hide();
      }
    }
  }
}
