/*
 * Keeps one pooled task marker for each live task. It binds a single TaskMarkerManager and a
 * marker pool of five instances made from the prefab. The manager reacts to task signals: a
 * created task gets a marker spawned for its target. That marker is despawned when the task is
 * removed, when the task starts running, or when a drag-and-drop task is waiting to be cancelled.
 * When the game reaches Victory or GameOver, and when the manager is disposed, every remaining
 * marker returns to the pool.
 */
using System.Linq;
using Game.Managers.TaskManager;
using ModestTree;
using UnityEngine;
using Zenject;

namespace Game.UI.TaskMarker
{
    [CreateAssetMenu(fileName = "TaskMarkerInstaller", menuName = "Installers/TaskMarkerInstaller")]
    public class TaskMarkerInstaller : ScriptableObjectInstaller<TaskMarkerInstaller>
    {
        public GameObject TaskMarkerPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<TaskMarkerManager>().AsSingle().NonLazy();
            
            Container
                .BindMemoryPool<TaskMarker, TaskMarker.TaskMarkerPool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(TaskMarkerPrefab)
                .WithGameObjectName("TaskMarker")
                .NonLazy();
        }
    }
    
    public class TaskMarkerManager : IInitializable, System.IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly TaskMarker.TaskMarkerPool _taskMarkerPool;
        /// <summary>
        /// Each entry pairs a task with the marker spawned for it. The marker goes back to the pool
        /// whenever its entry is removed.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Game.Managers.TaskManager.Task, TaskMarker> _taskMarkers = new();
        
        public TaskMarkerManager(SignalBus signalBus, TaskMarker.TaskMarkerPool taskMarkerPool)
        {
            _signalBus = signalBus;
            _taskMarkerPool = taskMarkerPool;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<Game.Managers.TaskManager.Signals.TaskCreatedSignal>(OnTaskCreated);
            _signalBus?.Unsubscribe<Game.Managers.TaskManager.Signals.TaskRemovedSignal>(OnTaskRemoved);
            _signalBus?.Unsubscribe<Game.Managers.TaskManager.Signals.TaskStatusChangedSignal>(OnTaskStatusChanged);
            _signalBus?.Unsubscribe<Game.Managers.GameManager.Signals.GameStateChangedSignal>(OnGameStateChanged);

            // All markers go back to the pool first, then the map is cleared, so no entry is left
            // pointing at a despawned marker.
            foreach (var taskMarker in _taskMarkers)
            {
                _taskMarkerPool.Despawn(taskMarker.Value);
            }
            
            _taskMarkers.Clear();
        }

        public void OnGameStateChanged(Game.Managers.GameManager.Signals.GameStateChangedSignal signal)
        {
            if (signal.NewGameState == Game.Managers.GameManager.GameState.Victory 
                || signal.NewGameState == Game.Managers.GameManager.GameState.GameOver)
            {
                // Each pass takes the first key from a fresh array copy and removes that entry.
                // This avoids changing the dictionary while enumerating it, which would throw.
                // With three markers, the loop runs three times until Count is 0.
                while (_taskMarkers.Count > 0)
                {
                    var key = _taskMarkers.Keys.ToArray()[0];
                    
                    if (_taskMarkers.ContainsKey(key))
                    {
                        _taskMarkerPool.Despawn(_taskMarkers[key]);
                        _taskMarkers.Remove(key);
                    }
                    
                }
                // Other game states leave the markers as they are.
                return;
            }
        }
        
        public void Initialize()
        {
            _signalBus?.Subscribe<Game.Managers.TaskManager.Signals.TaskCreatedSignal>(OnTaskCreated);
            _signalBus?.Subscribe<Game.Managers.TaskManager.Signals.TaskRemovedSignal>(OnTaskRemoved);
            _signalBus?.Subscribe<Game.Managers.TaskManager.Signals.TaskStatusChangedSignal>(OnTaskStatusChanged);
            _signalBus?.Subscribe<Game.Managers.GameManager.Signals.GameStateChangedSignal>(OnGameStateChanged);
        }

        private void OnTaskStatusChanged(Game.Managers.TaskManager.Signals.TaskStatusChangedSignal signal)
        {
            // A task that has started running no longer needs its marker.
            if (signal.ETaskStatus == ETaskStatus.Running && _taskMarkers.ContainsKey(signal.Task))
            {
                _taskMarkerPool.Despawn(_taskMarkers[signal.Task]);
                _taskMarkers.Remove(signal.Task);
                return;
            }
            
            // A task waiting to be cancelled loses its marker only when its target is handled by
            // drag-and-drop; for other handle types the marker stays until removal.
            if(signal.ETaskStatus == ETaskStatus.WaitingCancel &&
               signal.Task.GetTarget().GetHandleType() == Game.Entities.Enums.EHandleType.DragAndDrop &&
               _taskMarkers.ContainsKey(signal.Task))
            {
                _taskMarkerPool.Despawn(_taskMarkers[signal.Task]);
                _taskMarkers.Remove(signal.Task);
            }
        }

        private void OnTaskRemoved(Game.Managers.TaskManager.Signals.TaskRemovedSignal signal)
        {
            if (_taskMarkers.ContainsKey(signal.Task))
            {
                _taskMarkerPool.Despawn(_taskMarkers[signal.Task]);
                _taskMarkers.Remove(signal.Task);
            }
        }

        private void OnTaskCreated(Game.Managers.TaskManager.Signals.TaskCreatedSignal signal)
        {
            // A task must not get two markers; Dictionary.Add would also throw on a duplicate key.
            Assert.That(!_taskMarkers.ContainsKey(signal.Task));
            // The marker is spawned for the task's target object, not for the task itself.
            _taskMarkers.Add(signal.Task, _taskMarkerPool.Spawn(signal.Task.GetTarget()));
        }
    }
}
