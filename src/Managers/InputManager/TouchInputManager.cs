/*
 * Turns Unity touches into signals on the signal bus, keeping one TouchState per finger id. Tick
 * passes the frame's touches to HandleTouch, then ages held touches and fires InputOverSignal once
 * a hold passes half a second. A press picks a target and fires pre-down; moving re-picks it and
 * fires pre-moved, plus moved while a worker is locked under the finger; lifting fires pre-up and
 * then either out after a hold or down and up after a quick tap. Filter and delay signals
 * subscribed in Initialize narrow which objects may be picked and pause handling. Picked colliders
 * pass through the filters and any InputProxy redirection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Helpers;
using Game.Managers.CameraManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager.Settings;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.InputManager.Components;
using Game.Managers.WorkerManager;

namespace Game.Managers.InputManager
{
    public class TouchInputManager : InputManager, IInputManager
    {
        /// <summary>
        /// Keyed by fingerId; entries are created on a finger's first touch and kept until a
        /// game-state change clears them all.
        /// </summary>
        private readonly Dictionary<int, TouchState> _touchStates = new Dictionary<int, TouchState>();
        /// <summary>
        /// Seconds left during which Tick drops all touches; set by InputDelaySignal.
        /// </summary>
        private float _delay = 0f;
        /// <summary>
        /// Null or empty means every object is allowed.
        /// </summary>
        private GameObject[] _filters;

        public TouchInputManager(
            SignalBus signalBus,
            MainCamera mainCamera,
            GameManager.GameManager gameManager,
            InputManagerSettings inputManagerSettings) : base(signalBus, mainCamera, gameManager, inputManagerSettings)
        {
        }

        public Vector3 GetPointerPosition()
        {
            if (Input.touchCount > 0)
            {
                var position = (Vector3) Input.touches[0].position;
                var pointerPosition = _mainCameraView.ScreenToWorldPoint(position);
                pointerPosition.z = 0f;
                return pointerPosition;
            }
            // With no touch, returns x = -float.MaxValue, y = 0, z = 0.
            return Vector3.left * float.MaxValue;
        }

        public bool IsObjectAllowed(GameObject obj)
        {
            // While input is toggled, no object is allowed, so presses find no target.
            if (_inputToggle)
            {
                return false;
            }
            var transforms = new List<Transform>();
            // GetComponentsInChildren includes each root, so the list holds every filter object
            // and all its descendants; it is rebuilt on each call.
            _filters?.ForEach(x => transforms.AddRange(x?.transform.GetComponentsInChildren<Transform>()));
            // Example: with filters [panel], a child of panel passes and any other object fails;
            // with no filters every object passes, including null.
            return transforms?.Any(x => x.gameObject == obj) == true || _filters == null || _filters.Length == 0;
        }

        public bool IsPointerOverUI()
        {
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        }

        public void SetFilters(GameObject[] objs)
        {
            _filters = objs;
        }

        public bool IsGamepadAttached()
        {
            return false;
        }

        public bool IsPointerDown()
        {
            return Input.touchCount > 0 && !IsUIBlocked();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Initialize()
        {
            base.Initialize();
            _signalBus?.Subscribe<InputFilterSignal>(x => SetFilters(x.GameObjects));
            _signalBus?.Subscribe<InputDelaySignal>(x => SetDelay(x.Timeout));
        }


        public override void OnGameStateChanged(GameStateChangedSignal signal)
        {
            base.OnGameStateChanged(signal);
            // Clears all finger states on leaving gameplay or on entering the menu or puzzle
            // state, so a held finger does not carry into the new state.
            if (signal.OldGameState == GameState.Gameplay || signal.NewGameState == GameState.Menu ||
                signal.NewGameState == GameState.Puzzle)
            {
                _touchStates.Clear();
            }
        }

        public override void Tick()
        {
            base.Tick();
            // While UI blocks input, neither touches nor hold timers advance.
            if (IsUIBlocked())
            {
                return;
            }
            if (_delay > 0f)
            {
                // Touches during the delay are dropped, not queued, and hold timers do not run.
                _delay -= Time.deltaTime;
                return;
            }
            var handled = false;
            foreach (var touch in Input.touches)
            {
                // Only the first touch that reports success is handled each frame; later fingers
                // wait for a later frame, except lifts, which are always handled.
                if (handled && touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                    continue;
                if (HandleTouch(touch.fingerId, touch.phase, touch.position))
                    handled = true;
            }
            // Example: a finger held on a target at 60 fps passes 0.5 s after about 31 frames and
            // fires InputOverSignal once. If the target is a worker, it also becomes blocked,
            // which locks it for dragging.
            foreach (var touchState in _touchStates)
            {
                if (touchState.Value.Pressed)
                {
                    touchState.Value.Lifetime += Time.deltaTime;
                    if (touchState.Value.Lifetime > 0.5f && !touchState.Value.OverActivated && touchState.Value.ActiveTarget != null)
                    {
                        _signalBus.Fire(new InputOverSignal {GameObject = touchState.Value.ActiveTarget});
                        touchState.Value.OverActivated = true;

                        if (CheckWorker(touchState.Value.ActiveTarget)) touchState.Value.Blocked = true;
                    }
                }
            }
        }

        private void SetDelay(float objTimeout)
        {
            _delay = objTimeout;
        }

        private bool CheckWorker(GameObject go) => go && go.GetComponent<IWorker>() != null;

        /// <summary>
        /// Returns true for every handled press, and for a lift only when the finger had a target.
        /// Moves always return false, so in Tick they never hold back other fingers.
        /// </summary>
        private bool HandleTouch(int fingerId, TouchPhase phase, Vector2 position)
        {
            bool success = false;
            if (IsUIBlocked())
            {
                return success;
            }
            if (!_touchStates.ContainsKey(fingerId))
            {
                _touchStates.Add(fingerId, new TouchState());
            }

            switch (phase)
            {
                case TouchPhase.Began:
                {
                    var touchState = _touchStates[fingerId];
                    touchState.Pressed = true;
                    // ActiveTarget is not reset here. It keeps whatever the last lift or clear
                    // left, and is replaced only when the raycast finds an allowed object.
                    touchState.Lifetime = 0f;
                    touchState.OverActivated = false;
                    touchState.Blocked = false;
                    
                    // Worker-first order, so a worker stacked with other objects is preferred on
                    // press.
                    var target = Raycast(position, true);
                    if (target != null && IsObjectAllowed(target))
                    {
                        _touchStates[fingerId].ActiveTarget = target;
                    }

                    // Fires even when nothing was hit; the handler for empty taps relies on a null
                    // GameObject here. Unlike GetPointerPosition, z is not zeroed.
                    _signalBus.Fire(new InputPreDownSignal
                    {
                        GameObject = touchState.ActiveTarget,
                        Position = _mainCameraView.ScreenToWorldPoint(position)
                    });

                    success = true;
                    break;
                }
                case TouchPhase.Canceled:
                case TouchPhase.Ended:
                {
                    var touchState = _touchStates[fingerId];
                    touchState.Pressed = false;
                    touchState.Blocked = false;

                    if (touchState.ActiveTarget != null)
                    {
                        _signalBus.Fire(new InputPreUpSignal {GameObject = touchState.ActiveTarget});

                        // A hold ends with InputOutSignal; a quick tap instead re-picks a
                        // non-worker target in non-worker-first order and fires down, then up.
                        if (touchState.OverActivated)
                        {
                            _signalBus.Fire(new InputOutSignal {GameObject = touchState.ActiveTarget});
                        }
                        else
                        {
                            // The second raycast may find nothing, in which case down and up fire
                            // with a null object.
                            if (!CheckWorker(touchState.ActiveTarget)) touchState.ActiveTarget = Raycast(position, false);
                            _signalBus.Fire(new InputDownSignal {GameObject = touchState.ActiveTarget});
                            _signalBus.Fire(new InputUpSignal {GameObject = touchState.ActiveTarget});
                        }

                        success = true;
                    }

                    // Cleared so the next press of this finger starts without a stale target.
                    touchState.ActiveTarget = null;

                    break;
                }
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                {
                    var touchState = _touchStates[fingerId];
                    var target = Raycast(position, true);

                    // A blocked finger keeps its target until lift. Without filters, null is
                    // allowed, so sliding onto empty space clears the target.
                    if (touchState.ActiveTarget != target && IsObjectAllowed(target) && !touchState.Blocked)
                    {
                        if (touchState.ActiveTarget != null && touchState.OverActivated)
                        {
                            _signalBus.Fire(new InputOutSignal { GameObject = touchState.ActiveTarget });
                        }

                        touchState.ActiveTarget = target;

                        if (CheckWorker(touchState.ActiveTarget))
                        {
                            touchState.Blocked = true;
                            touchState.OverActivated = true;
                            // Entering a worker activates it at once; Lifetime is set past the 0.5
                            // s threshold and OverActivated stops Tick firing InputOverSignal for
                            // it.
                            touchState.Lifetime = 1f;
                        }
                        else
                        {
                            touchState.OverActivated = false;
                            touchState.Lifetime = 0f;
                        }
                    }

                    // Fires on every moved or stationary frame, with or without a target.
                    _signalBus.Fire(new InputPreMovedSignal
                    {
                        GameObject = touchState.ActiveTarget,
                        CurrentPosition = _mainCamera.GetView().ScreenToWorldPoint(position),
                    });

                    // Blocked and OverActivated are both set only for worker targets, so
                    // InputMovedSignal fires only while dragging a worker.
                    if (touchState.Blocked && touchState.OverActivated)
                    {
                        _signalBus.Fire(new InputMovedSignal
                        {
                            GameObject = touchState.ActiveTarget,
                            CurrentPosition = _mainCamera.GetView().ScreenToWorldPoint(position),
                        });
                    }

                    break;
                }
                default:
                    throw new NotImplementedException("Unknown touch phase");
            }

            return success;
        }

        /// <summary>
        /// Filters are checked on the hit object only; a proxy's Target is returned without its own
        /// filter check.
        /// </summary>
        private GameObject GetTargetGameObject(GameObject source)
        {
            if (!IsObjectAllowed(source)) return null;

            var inputProxy = source?.GetComponent<InputProxy>();

            if (inputProxy != null)
            {
                return inputProxy.Target;
            }

            return source;
        }

        private GameObject RaycastTarget(Vector2 touchPosition)
        {
            if (EventSystem.current != null && !EventSystem.current.IsPointerOverGameObject())
            {
                var ray = _mainCameraView.ScreenPointToRay(touchPosition);
                // A zero direction turns the raycast into a point test at the touch position.
                var hit = Physics2D.Raycast(ray.origin, Vector2.zero);
                
                if (hit.collider != null)
                {
                    return GetTargetGameObject(hit.collider.gameObject);
                }
                
                // Used only when the point test hits nothing and the radius is positive.
                if (_inputManagerSettings.RaycastRadius > 0f)
                {
                    hit = Physics2D.CircleCast(ray.origin, _inputManagerSettings.RaycastRadius, Vector2.zero);
                    
                    if (hit.collider != null)
                    {
                        return GetTargetGameObject(hit.collider.gameObject);
                    }
                }
            }
            
            return null;
        }

        private GameObject Raycast(Vector2 touchPosition, bool isWorkerFirst)
        {
            if (UnityEngine.EventSystems.EventSystem.current != null && !UnityEngine.EventSystems.EventSystem.current .IsPointerOverGameObject())
            {
                var ray = _mainCameraView.ScreenPointToRay(touchPosition);                
                // Keeps only hits on objects with one of the components CheckInteractableObject
                // looks for.
                var hits = Physics2D.RaycastAll(ray.origin, Vector2.zero).Where(x => 
                    x.collider != null && CheckInteractableObject(x.collider.gameObject)).ToList();
                hits.Sort(new RaycastHit2DComparer());
                
                if (isWorkerFirst)
                {
                    // The point hits are reversed when isWorkerFirst is true and the circle hits
                    // when it is false. For the same flag, the two passes therefore take opposite
                    // ends of the comparer's order.
                    hits.Reverse();
                }
                
                // If the chosen hit is filtered out, null is returned at once and the circle pass
                // is not tried.
                if (hits.Count > 0) return GetTargetGameObject(hits[0].collider.gameObject);
                
                if (_inputManagerSettings.RaycastRadius > 0)
                {
                    hits = Physics2D.CircleCastAll(ray.origin, _inputManagerSettings.RaycastRadius, Vector2.zero).Where(x => 
                        x.collider != null && CheckInteractableObject(x.collider.gameObject)).ToList();
                    hits.Sort(new RaycastHit2DComparer());
                    
                    if (isWorkerFirst == false)
                    {
                        hits.Reverse();
                    }
                    
                    if (hits.Count > 0) return GetTargetGameObject(hits[0].collider.gameObject);
                }
            }
            return null;
        }

        /// <summary>
        /// Counts an object as pickable if it has any one of four components: worker, interactable
        /// target, puzzle part or jigsaw part.
        /// </summary>
        public bool CheckInteractableObject(GameObject go) => (go.GetComponent<IWorker>() != null || go.GetComponent<IInteractableTarget>() != null || go.GetComponent<Entities.Puzzle.PuzzlePartEntity>() != null || go.GetComponent<Entities.Puzzle.JigsawPart>() != null);
    }
}
