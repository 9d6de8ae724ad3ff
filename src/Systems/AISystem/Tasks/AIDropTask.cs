/*
 * Handles releasing a dragged worker. Start announces the drop and looks for a droppable object
 * near the pointer. If that object carries a task target, Start asks the task manager to queue a
 * drop task for this worker. On success the task ends at once and Stop disables the worker's
 * collider; otherwise Tick slides the worker back to the position it was dragged from.
 */
using System.Linq;
using Game.Entities.Worker;
using Game.Entities.Worker.Signals;
using Game.Managers.CameraManager;
using Game.Managers.InputManager;
using Game.Managers.InputManager.Components;
using Game.Managers.InputManager.Settings;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using Camera = UnityEngine.Camera;

namespace Game.Systems.AISystem.Tasks
{
    public class AIDropTask : AITask
    {
        private readonly Vector2 _lastPosition;
        private readonly MainCamera _mainCamera;
        private readonly InputManagerSettings _inputManagerSettings;
        private readonly IInputManager _inputManager;
        private readonly TaskManager _taskManager;
        private readonly SignalBus _signalBus;
        /// <summary>
        /// True only when the task manager accepted the drop in Start.
        /// </summary>
        private bool _isDrop;

        public AIDropTask(Vector2 lastPosition, MainCamera mainCamera, IInputManager inputManager, InputManagerSettings inputManagerSettings, TaskManager taskManager, SignalBus signalBus)
        {
            _mainCamera = mainCamera;
            _inputManagerSettings = inputManagerSettings;
            _inputManager = inputManager;
            _taskManager = taskManager;
            _lastPosition = lastPosition;
            _signalBus = signalBus;
        }
        
        public override void Start(IAIFacade aiFacade)
        {
            base.Start(aiFacade);
            _signalBus.Fire(new WorkerDropedSignal());
            var raycastObject = Raycast(_inputManager.GetPointerPosition());

            if (raycastObject != null)
            {
                var target = raycastObject.GetComponent<ITaskTarget>();
                if (target != null)
                {
                    _isDrop = _taskManager.TryPushDropTask(target, (WorkerFacade) aiFacade);
                }
            }
        }

        public override bool Tick(IAIFacade aiFacade)
        {
            if (_isDrop)
            {
                return true;
            }

            var transform = ((WorkerFacade)aiFacade).GetGameObject().transform;
            var position = transform.position;
            // Moves the worker back at 20 units per second in XY, keeping z, and finishes within
            // 0.001 units of the stored position.
            Vector3 move = Vector2.MoveTowards(position, _lastPosition, Time.deltaTime*20);
            move.z = position.z;
            transform.position = move;
            return ((Vector2) move - _lastPosition).magnitude < 0.001;
        }
        
        public override void Stop(IAIFacade aiFacade)
        {
            base.Stop(aiFacade);
            if (_isDrop)
            {
                ((WorkerFacade)aiFacade).GetCollider().enabled = false;
            }
        }

        private GameObject Raycast(Vector2 touchPosition)
        {
            // Skips the search and returns null when no EventSystem exists or the pointer is over
            // UI.
            if (EventSystem.current != null && !EventSystem.current.IsPointerOverGameObject())
            {
                var camera = _mainCamera.GetView();
                // The pointer position is treated as a world point, turned into a screen point and
                // then a ray, whose origin becomes the circle's centre.
                var pos = camera.WorldToScreenPoint(touchPosition);
                var ray = camera.ScreenPointToRay(pos);
 
                // A zero direction makes this a check around that point, using the configured drop
                // radius.
                var hitList = Physics2D.CircleCastAll(ray.origin, _inputManagerSettings.RaycastDropRadius, Vector2.zero);

                // Each hit is mapped to its target, where workers become null and proxies become
                // their Target. A target is kept only if its DroppableStateController reports a
                // droppable state.
                var objects = hitList.Select(x => GetTargetGameObject(x.collider.gameObject)).Where(x => x?.GetComponent<Entities.Interactable.DroppableStateController>()?.IsDroppableState() ?? false).ToList();
                
                // Sorts nearest first. The distance difference is scaled by 100 and rounded, so
                // distances 0.30 and 0.32 compare as -2, while gaps under about 0.005 compare as
                // equal.
                objects.Sort((x, y) => Mathf.RoundToInt((Vector2.Distance(x.transform.position, touchPosition) - Vector2.Distance(y.transform.position, touchPosition))*100f));
                
                if (objects.Count > 0)
                {
                    return objects[0];
                }
            }
            return null;
        }

        public override float LastTime()
        {
            return 0.1f;
        }

        /// <summary>
        /// Returns null for any worker, so workers are never drop targets, and follows an
        /// InputProxy to its Target.
        /// </summary>
        private static GameObject GetTargetGameObject(GameObject source)
        {
            if (source.GetComponent<IWorker>() != null)
            {
                return null;
            }
            
            var proxy = source.GetComponent<InputProxy>();
            return proxy != null ? proxy.Target : source;
        }
        
        public class Factory : PlaceholderFactory<Vector2, AIDropTask>
        {
        }
    }
}
