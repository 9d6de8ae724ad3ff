/*
 * Places a pooled round bar over a resource drop provider and resets its fill each time the pool
 * hands it out. RoundBarManager spawns these bars, and the nested pool reinitializes each bar with
 * its provider on spawn and deactivates the bar on despawn.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.RoundBar
{
    public class RoundBar : MonoBehaviour
    {
        public Image Fill;
        public Image Image;

        private void Reinitialize(IResourceDropSettingsProvider target)
        {
            // Prefers the provider's own bar position when it implements
            // IProgressBarSettingsProvider; otherwise the null from the cast falls back to its
            // GameObject position.
            transform.position = ((target as IProgressBarSettingsProvider)?.GetRoundProgressBarPosition()) ?? target.GetGameObject().transform.position;
            Fill.fillAmount = 0;
            Image.enabled = false;
        }
        
        public class Pool : Zenject.MonoMemoryPool<IResourceDropSettingsProvider, RoundBar>
        {
            protected override void Reinitialize(IResourceDropSettingsProvider taskTarget, RoundBar item)
            {
                base.Reinitialize(taskTarget, item);
                item.Reinitialize(taskTarget);
            }

            protected override void OnDespawned(RoundBar item)
            {
                base.OnDespawned(item);
                item.gameObject.SetActive(false);
            }
        }
    }
}
