/*
 * Pooled progress-bar widget placed over a state's object, whose button cancels the worker task
 * tied to that state. The Pool calls Reinitialize on each spawn and Despawned on each despawn.
 * Each spawn therefore adds one click listener, and each despawn hides the bar and clears every
 * listener.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Helpers;
using Game.Managers.WorkerManager;
using Game.UI.DroppableBar.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.DroppableBar
{
    public class DroppableBar : MonoBehaviour
    {
        public Image Fill;
        public Text Count;
        public Button Button;

        public class Pool :
            MonoMemoryPool<BaseState, DroppableBar>
        {
            protected override void Reinitialize(BaseState state, DroppableBar item)
            {
                base.Reinitialize(state, item);
                item.Reinitialize(state);
            }

            protected override void OnDespawned(DroppableBar item)
            {
                base.OnDespawned(item);
                item.Despawned();
            }
        }

        protected void Reinitialize(BaseState target)
        {
            // Uses the state's own bar position when it provides one, otherwise the position of
            // the state's game object.
            transform.position =
                (target as IProgressBarSettingsProvider)?.GetRoundProgressBarPosition() ??
                target.GetGameObject().transform.position;

            Fill.fillAmount = 0;

            // Despawned removes this listener; without that, listeners from earlier spawns would
            // pile up on the reused button.
            Button.onClick.AddListener(() => { Cancel(target); });
        }

        protected virtual void Cancel(BaseState target)
        {
            // Does nothing when the state has no worker provider or no worker; otherwise it
            // cancels the task and sends the worker to the provider's spawn position.
            var with = target as IWorkerHandlerProvider;
            var w = with?.GetWorker();
            w?.CancelTask();
            if (w != null) w.GoToSpawnPoint(with.GetWorkerSpawnPosition());
        }

        protected void Despawned()
        {
            gameObject.SetActive(false);
            Button.onClick.RemoveAllListeners();
        }
    }
}
