/*
 * Pooled marker drawn over a goal target. Each spawn moves it to the target's attention position
 * and scales it uniformly by the target's float scale setting, so 1.5 gives (1.5, 1.5, 1.5). Each
 * despawn deactivates its game object.
 */
using Game.Entities.Interactable.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.GoalAttentionManager
{
    public class GoalAttentionIcon : MonoBehaviour
    {
        public void Reinitialize(IGoalAttentionSettingsProvider target)
        {
            transform.position = target.GetGoalAttentionPosition();
            float scale = target.GetScaleSettingsParam<float>();
            transform.localScale = new Vector3(scale, scale, scale);
        }

        public class Pool :
            MonoMemoryPool<IGoalAttentionSettingsProvider, GoalAttentionIcon>
        {
            protected override void Reinitialize(IGoalAttentionSettingsProvider target, GoalAttentionIcon item)
            {
                base.Reinitialize(target, item);
                item.Reinitialize(target);
            }

            protected override void OnDespawned(GoalAttentionIcon item)
            {
                base.OnDespawned(item);
                item.gameObject.SetActive(false);
            }
        }
    }
}
