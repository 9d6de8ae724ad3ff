/*
 * Shows a fill-image progress bar over an interactable state and recycles bar instances through a
 * Zenject memory pool. Spawning with a state and a progress value runs Reinitialize, which places
 * the bar and sets its fill. SetProgress is then called on each update.
 */
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.TapableBar
{
    public class TapableBar : MonoBehaviour
    {
        public Image Fill;

        /// <summary>
        /// Spawn arguments are the state the bar follows and its starting progress, passed through
        /// to the bar's private Reinitialize.
        /// </summary>
        public class Pool : MonoMemoryPool<BaseState, float, TapableBar>
        {
            protected override void Reinitialize(BaseState taskTarget, float progress, TapableBar item)
            {
                base.Reinitialize(taskTarget, progress, item);

                item.Reinitialize(taskTarget, progress);
            }
    
            protected override void OnDespawned(TapableBar item)
            {
                base.OnDespawned(item);
                item.gameObject.SetActive(false);
            }
        }

        public void SetProgress(float progress)
        {
            // Progress is a 0 to 1 fraction, since Unity clamps fillAmount to that range; 0.25
            // fills a quarter of the image.
            Fill.fillAmount = progress;
        }

        private void Reinitialize(BaseState target, float progress)
        {
            // A state that provides its own bar position wins; any other state puts the bar at its
            // GameObject's position.
            transform.position = target is IProgressBarSettingsProvider pbSettings
                ? pbSettings.GetProgressBarPosition()
                : target.GetGameObject().transform.position;

            SetProgress(progress);
        }
    }
}
