/*
 * Turns mouse input into SignalBus events each frame, but only while no UI blocks input and the
 * game is in the Gameplay or Puzzle state. Tick raycasts under the cursor to track a hovered
 * object. On press, hold and release it sends signals carrying that active object, and pressing or
 * dragging onto a worker fixes it as active and turns later movement into drag signals until
 * release. Raycast picks one interactable collider through a point cast and then a circle-cast
 * fallback. GetTargetGameObject applies the filter set by InputFilterSignal and any InputProxy
 * redirection, and InputDelaySignal pauses all of this for a number of seconds.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.CameraManager;
using Game.Managers.GameManager;
using Game.Managers.InputManager.Components;
using Game.Managers.InputManager.Settings;
using Game.Managers.WorkerManager;
using Game.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Game.Managers.InputManager
{
    public class MouseInputManager : InputManager, IInputManager
    {
        /// <summary>
        /// The object the pointer currently hovers or holds, kept across frames; most signals below
        /// are sent with it, so they can carry null.
        /// </summary>
        private GameObject _activeGameObject;
        /// <summary>
        /// Remaining seconds of input pause; while it is above zero, Tick only counts it down. With
        /// Timeout 0.5 at 60 frames per second, about thirty frames are skipped.
        /// </summary>
        private float _delay;
        private GameObject[] _filters;
        private GamepadInputManager _gamepadInputManager;
        /// <summary>
        /// Set from the moment a worker becomes active until the button is released over it; while
        /// set, hover tracking and retargeting stop, so the worker stays active throughout the
        /// drag.
        /// </summary>
        private bool _isWorkerBlocked;

        public MouseInputManager(SignalBus signalBus, MainCamera mainCamera,
            GameManager.GameManager gameManager, InputManagerSettings inputManagerSettings) : base(signalBus, mainCamera,
            gameManager, inputManagerSettings)
        {
        }

        public Vector3 GetPointerPosition()
        {
            return _mainCameraView.ScreenToWorldPoint(Input.mousePosition);
        }

        public bool IsPointerDown()
        {
            return Input.GetMouseButtonDown(0) && !IsUIBlocked();
        }
        
        /// <summary>
        /// Example: with filters [panel], a child of panel is allowed and any other object is
        /// refused; with null or empty filters everything passes, unless _inputToggle is set, which
        /// refuses everything.
        /// </summary>
        public bool IsObjectAllowed(GameObject obj)
        {
            if (_inputToggle)
            {
                return false;
            }

            var allTransforms = new List<Transform>();
            _filters?.ForEach(x => { allTransforms.AddRange(x.transform.GetComponentsInChildren<Transform>()); });

            return allTransforms?.Any(x => x.gameObject == obj) == true ||
                   _filters == null || _filters.Length == 0;
        }

        public bool IsPointerOverUI()
        {
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        }

        public void SetFilters(GameObject[] objs)
        {
            _filters = objs;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Initialize()
        {
            base.Initialize();

            // Filters and the delay change only through these signals; the null-conditional skips
            // subscribing when no SignalBus was injected.
            _signalBus?.Subscribe<InputFilterSignal>(x => { SetFilters(x.GameObjects); });

            _signalBus?.Subscribe<InputDelaySignal>(x => { SetDelay(x.Timeout); });
        }

        public override void Tick()
        {
            base.Tick();

            // UI blocking and game state are checked before the delay branch, so a pending delay
            // does not count down while either of them returns early.
            if (IsUIBlocked())
            {
                return;
            }

            if (_gameManager.GetCurrentState() != GameState.Gameplay &&
                _gameManager.GetCurrentState() != GameState.Puzzle)
            {
                return;
            }

            if (_delay <= 0)
            {
                if (!_isWorkerBlocked)
                {
                    if (EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject())
                    {
                        // Hover uses the interactable-first order (isWorkerFirst false) and is
                        // frozen while a worker is being dragged.
                        SetHoveredObject(Raycast(Input.mousePosition, false));
                    }
                    else
                    {
                        SetHoveredObject(null);
                    }
                }

                // A press only retargets onto a worker or a droppable in its droppable state; any
                // other press keeps whatever hover set as active.
                if (Input.GetMouseButtonDown(0))
                {
                    if (!_isWorkerBlocked)
                    {
                        var target = Raycast(Input.mousePosition, true);
                        if (CheckWorker(target) || CheckDroppable(target))
                        {
                            _activeGameObject = target;
                            _signalBus.Fire(new InputOverSignal { GameObject = _activeGameObject });

                            if (CheckWorker(_activeGameObject))
                            {
                                _isWorkerBlocked = true;
                            }
                        }
                    }

                    _signalBus.Fire(new InputPreDownSignal
                    {
                        GameObject = _activeGameObject,
                        Position = _mainCamera.GetView().ScreenToWorldPoint(Input.mousePosition)
                    });
                }

                if (Input.GetMouseButton(0))
                {
                    _signalBus.Fire(new InputPreMovedSignal
                    {
                        GameObject = _activeGameObject,
                        CurrentPosition = _mainCamera.GetView().ScreenToWorldPoint(Input.mousePosition)
                    });
                    if (_isWorkerBlocked)
                    {
                        _signalBus.Fire(new InputMovedSignal
                        {
                            GameObject = _activeGameObject,
                            CurrentPosition = _mainCamera.GetView().ScreenToWorldPoint(Input.mousePosition)
                        });
                    }
                    else
                    {
                        // With no worker held, dragging over a new object sends Out for the old
                        // one and moves the active object, which may become null; reaching a
                        // worker starts a drag.
                        var target = Raycast(Input.mousePosition, true);
                        if (target != _activeGameObject)
                        {
                            _signalBus.Fire(new InputOutSignal { GameObject = _activeGameObject });
                            _activeGameObject = target;

                            if (CheckWorker(_activeGameObject))
                            {
                                _isWorkerBlocked = true;
                            }
                        }
                    }
                }

                if (Input.GetMouseButtonUp(0))
                {
                    _signalBus.Fire(new InputPreUpSignal { GameObject = _activeGameObject });
                    // Releasing a dragged worker ends the drag with Out and clears the active
                    // object, skipping the Down and Up pair.
                    if (CheckWorker(_activeGameObject) && _isWorkerBlocked)
                    {
                        _signalBus.Fire(new InputOutSignal { GameObject = _activeGameObject });
                        _isWorkerBlocked = false;
                        _activeGameObject = null;

                        return;
                    }

                    // Every other release sends Down and Up back to back, so a click's Down signal
                    // arrives at release rather than at press.
                    _signalBus.Fire(new InputDownSignal { GameObject = _activeGameObject });
                    _signalBus.Fire(new InputUpSignal { GameObject = _activeGameObject });
                }
            }
            else
            {
                _delay -= Time.deltaTime;
            }
        }

        private void SetDelay(float objTimeout)
        {
            _delay = objTimeout;
        }

        /// <summary>
        /// Refused objects give null; an object carrying InputProxy is replaced by that proxy's
        /// Target, so one collider can stand in for another object.
        /// </summary>
        private GameObject GetTargetGameObject(GameObject source)
        {
            if (!IsObjectAllowed(source))
            {
                return null;
            }

            var input = source?.GetComponent<InputProxy>();

            if (input == null)
            {
                return source;
            }

            return input.Target;
        }

        private static bool CheckDroppable(GameObject go)
        {
            // Unity's bool test treats null and destroyed objects as false; a droppable counts
            // only while IsDroppableState returns true.
            return go && go.GetComponent<IDroppableTarget>() != null
                && go.GetComponent<IDroppableTarget>().IsDroppableState();
        }

        private static bool CheckWorker(GameObject go)
        {
            return go && go.GetComponent<IWorker>() != null;
        }

        /// <summary>
        /// Out is skipped for active workers or droppables while they stay active, and is sent when
        /// hover replaces them. A worker or droppable under the pointer never replaces the
        /// active object here.
        /// </summary>
        private void SetHoveredObject(GameObject gameObject)
        {
            var target = gameObject;
            if (_activeGameObject != target)
            {
                // Example: active A is a plain target and the pointer moves to empty space; Out
                // goes to A, active becomes null, and no Over follows.
                if (_activeGameObject != null &&
                    ((!CheckWorker(_activeGameObject) && !CheckDroppable(_activeGameObject)) ||
                     (!CheckWorker(target) && !CheckDroppable(target))))
                {
                    _signalBus.Fire(new InputOutSignal { GameObject = _activeGameObject });
                }

                if (!CheckWorker(target) && !CheckDroppable(target))
                {
                    _activeGameObject = target;
                    if (_activeGameObject != null)
                    {
                        _signalBus.Fire(new InputOverSignal { GameObject = _activeGameObject });
                    }
                }
            }
        }

        private GameObject Raycast(Vector2 touchPosition, bool isWorkerFirst)
        {
            // A missing EventSystem, a missing camera view, or a pointer over UI each give null,
            // so nothing in the world is hit in those cases.
            if (EventSystem.current != null && _mainCameraView != null && !EventSystem.current.IsPointerOverGameObject())
            {
                var ray = _mainCameraView.ScreenPointToRay(touchPosition);
                // A zero direction makes this a point query that returns colliders overlapping the
                // ray's origin, keeping only interactable ones.
                var hits = Physics2D.RaycastAll(ray.origin, Vector2.zero)
                    .Where(x => x.collider != null && CheckInteractableObject(x.collider.gameObject)).ToList();
                hits.Sort(new RaycastHit2DComparer());

                // Both casts reverse their sorted order when workers come first.
                if (isWorkerFirst)
                {
                    hits.Reverse();
                }
                

                // Only the first hit after sorting is used, so a hit refused by the filter yields
                // null even when another hit would pass.
                if (hits.Count > 0)
                {
                    return GetTargetGameObject(hits[0].collider.gameObject);
                }

                // When the exact point hits nothing and RaycastRadius is positive, a circle of
                // that radius around the point gives a near miss a second chance, with the same
                // ordering.
                if (_inputManagerSettings.RaycastRadius > 0)
                {
                    hits = Physics2D.CircleCastAll(ray.origin, _inputManagerSettings.RaycastRadius, Vector2.zero)
                        .Where(x => x.collider != null && CheckInteractableObject(x.collider.gameObject)).ToList();
                    hits.Sort(new RaycastHit2DComparer());

                    if (isWorkerFirst)
                    {
                        hits.Reverse();
                    }

                    if (hits.Count > 0)
                    {
                        return GetTargetGameObject(hits[0].collider.gameObject);
                    }
                }
            }

            return null;
        }

        public bool CheckInteractableObject(GameObject go)
        {
            return go.GetComponent<IWorker>() != null || go.GetComponent<IInteractableTarget>() != null
                || go.GetComponent<Entities.Puzzle.PuzzlePartEntity>() != null
                || go.GetComponent<Entities.Puzzle.JigsawPart>() != null;
        }
    }
}
