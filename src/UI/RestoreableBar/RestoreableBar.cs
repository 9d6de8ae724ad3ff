/*
 * Places a pooled progress bar over a restoreable target and resets it each time the pool hands it
 * out. The nested Zenject pool passes the spawn argument to the bar's reset on every spawn and
 * deactivates the bar's GameObject on despawn.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.RestoreableBar
{
    public class RestoreableBar : MonoBehaviour
    {
        public Image Fill;
        public Image Image;

        private void Reinitialize(RestoreableState target)
        {
            // Uses the target's own bar position when it implements IProgressBarSettingsProvider;
            // otherwise the cast gives null and the position of the target's GameObject is used.
            transform.position = ((target as IProgressBarSettingsProvider)?.GetRoundProgressBarPosition()) ?? target.GetGameObject().transform.position;
            Fill.fillAmount = 0;
            Image.enabled = false;
        }
        
        public class Pool : Zenject.MonoMemoryPool<RestoreableState, RestoreableBar>
        {
            protected override void Reinitialize(RestoreableState state, RestoreableBar item)
            {
                base.Reinitialize(state, item);
                item.Reinitialize(state);
            }

            protected override void OnDespawned(RestoreableBar item)
            {
                base.OnDespawned(item);
                item.gameObject.SetActive(false);
            }
        }
    }
}
