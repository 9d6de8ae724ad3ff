/*
 * A pooled marker sprite that is placed over a task target. On each spawn, the nested pool makes
 * the sprite fully opaque and moves it to the target. On despawn, it deactivates the GameObject.
 */
using Game.Managers.TaskManager;
using Game.UI.TaskMarker.Interfaces;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXTaskMarkerFailed
{
    public class FXTaskMarkerFailed : MonoBehaviour
    {
        public SpriteRenderer SpriteRenderer;

        private void Awake()
        {
            SpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }

        private void Reinitialize(ITaskTarget taskTarget)
        {
            // Restores full opacity, because the manager fades the sprite to zero alpha before it
            // goes back to the pool.
            SpriteRenderer.color = Color.white;
            // Uses the target's own marker position when it implements
            // ITaskMarkerPositionProvider. Otherwise it falls back to the target GameObject's
            // transform position.
            transform.position = (taskTarget as ITaskMarkerPositionProvider)?.GetTaskMarkerPosition() ??
                                 taskTarget.GetGameObject().transform.position;
        }

        public class Pool : MonoMemoryPool<ITaskTarget, FXTaskMarkerFailed>
        {
            protected override void Reinitialize(ITaskTarget taskTarget,
                FXTaskMarkerFailed item)
            {
                base.Reinitialize(taskTarget, item);
                item.Reinitialize(taskTarget);
            }

            protected override void OnDespawned(FXTaskMarkerFailed item)
            {
                base.OnDespawned(item);
                item.gameObject.SetActive(false);
            }
        }
    }
}
