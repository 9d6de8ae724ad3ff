/*
 * A pooled marker that is placed on a task target each time the pool spawns it and hidden when it
 * is returned. The pool hands the target to the marker's private Reinitialize, which sets the
 * marker's position once, at spawn time.
 */
using Game.Managers.GameManager;
using Game.Managers.TaskManager;
using Game.UI.TaskMarker.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.TaskMarker
{
    public class TaskMarker : MonoBehaviour
    {
        private void Reinitialize(ITaskTarget taskTarget)
        {
            // Takes the target's own marker position when it implements
            // ITaskMarkerPositionProvider; only otherwise does it fall back to the position of the
            // target's GameObject.
            this.transform.position = (taskTarget as ITaskMarkerPositionProvider)?.GetTaskMarkerPosition() ?? taskTarget.GetGameObject().transform.position;
        }
        
        public class TaskMarkerPool : MonoMemoryPool<ITaskTarget, TaskMarker>
        {
            protected override void Reinitialize(ITaskTarget taskTarget, TaskMarker item)
            {
                base.Reinitialize(taskTarget, item);
                item.Reinitialize(taskTarget);
            }
            
            protected override void OnDespawned(TaskMarker item)
            {
                base.OnDespawned(item);

                item.gameObject.SetActive(false);
            }
        }
    }
}
