/*
 * Places a pooled cancel button over a task target; a click tries to cancel that target's task and
 * reports the cancel to analytics. The nested pool drives its lifecycle. On spawn it calls
 * Reinitialize with the target, which moves the button and adds a click listener. On despawn it
 * calls OnDespawned, which hides the button and strips its listeners.
 */
using Game.Managers.GameManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Game.Systems.AnalyticsSystem;
using Game.UI.TaskMarker.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.CancelButton
{
    public class CancelButton : MonoBehaviour
    {
        [Inject]
        private TaskManager _taskManager;
        private AnalyticsGlobalContext _analyticsGlobalContext;
        private IGameAnalyticsGroup _gameAnalytics;
        private ISaveManager _saveManager;
        public Button Button;

        [Inject]
        public void Construct(ISaveManager saveManager, IGameAnalyticsGroup gameAnalytics, AnalyticsGlobalContext analyticsGlobalContext)
        {
            _analyticsGlobalContext = analyticsGlobalContext;
            _saveManager = saveManager;
            _gameAnalytics = gameAnalytics;
        }

        private void Reinitialize(ITaskTarget target)
        {
            transform.position = target is ITaskMarkerPositionProvider
                ? (target as ITaskMarkerPositionProvider).GetCancelButtonPosition()
                : target.GetGameObject().transform.position;
            // The listener captures this spawn's target. Every spawn adds one, so OnDespawned must
            // remove them, or a reused button would also cancel earlier targets.
            Button.onClick.AddListener(() =>
            {
                // Clears the task's ignore-cancel setting before the cancel attempt; the
                // null-conditional skips this when the target has no task.
                _taskManager.GetTaskForTarget(target)?.SetIgnoreCancel(false);
                _taskManager.TryCancelTask(target, false);
                _gameAnalytics?.TaskCancelled(_analyticsGlobalContext.GetCurrentLevel());
            });
        }

        private void OnDespawned()
        {
            gameObject.SetActive(false);
            Button.onClick.RemoveAllListeners();
        }

        public class Pool : MonoMemoryPool<ITaskTarget, CancelButton>
        {
            protected override void Reinitialize(ITaskTarget state, CancelButton item)
            {
                base.Reinitialize(state, item);
                item.Reinitialize(state);
            }
            protected override void OnDespawned(CancelButton item)
            {
                base.OnDespawned(item);
                item.OnDespawned();
            }
        }
    }
}
