/*
 * Lets the player drive gameplay with a gamepad by keeping one object selected as the current
 * target and turning stick and button input into the signals a pointer would send. Tick checks the
 * device list and the control settings each frame, attaches or detaches the first device, and
 * forwards bound button presses. During gameplay it also reselects the target from the list built
 * by FindAvailableGameobjects, moving in the stick direction through FindNearestObject at most
 * once per delay interval. Pressing Action1 replays a full press sequence on the target, and
 * Initialize must run before Tick so the window, filter, raycast and game-state signals are
 * handled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using InControl;
using Game.Helpers;
using Game.Entities.Interactable;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Entities.Puzzle;
using Game.Managers.CameraManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager.Components;
using Game.Managers.InputManager.Settings;
using Game.Managers.PuzzleManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.WorkerManager;
using Game.UI.Windows;
using Game.UI.Windows.TutorialWindow;
using Game.Systems.ControlSettings;

namespace Game.Managers.InputManager
{
    public class GamepadInputManager : PlayerActionSet, ITickable, IInitializable, System.IDisposable
    {
        /// <summary>
        /// Candidates for selection, rebuilt by FindAvailableGameobjects whenever gameplay starts
        /// or the target has to be recomputed; its first entry serves as the default target.
        /// </summary>
        private readonly List<GameObject> _availableGameObjects;
        private readonly GameManager.GameManager _gameManager;
        private readonly GamePauseManager _gamePauseManager;
        private readonly InputButtonBindings _inputButtonBindings;
        private readonly InputManagerSettings _inputManagerSettings;
        private readonly Dictionary<PlayerActionTypes, PlayerAction> _playerActions;
        private readonly PuzzleManager.PuzzleManager _puzzleManager;
        private readonly ISaveManager _saveManager;
        private readonly SignalBus _signalBus;
        private readonly WindowManager _windowManager;
        private ControllSettings _controllSettings;
        /// <summary>
        /// Object currently treated as under the gamepad cursor; it is null when nothing is
        /// selectable, and GetPointerPosition reads its position.
        /// </summary>
        private GameObject _activeGameObject;
        /// <summary>
        /// StateController of the selected object, refreshed by GetCurrentGameobject; Tick
        /// reselects when its state reports the path as no longer attached.
        /// </summary>
        private StateController _activeGameObjectState;
        private int _currentGameObject;
        private InputDevice _currentInputDevice;
        /// <summary>
        /// Roots whose hierarchies limit which objects may be selected; null or empty allows every
        /// object (see IsObjectAllowed).
        /// </summary>
        private GameObject[] _filters;
        private InputDevice _inputDevice;
        private bool _isSomeWindowOpen;
        private bool _isTutorialWindowOpen;
        /// <summary>
        /// Set during an Action1 press on a worker so that the press also fires InputMovedSignal
        /// and ends with InputOutSignal; it is cleared again before that press finishes.
        /// </summary>
        private bool _isWorkerBlocked;
        /// <summary>
        /// True once a device has been taken as the current gamepad and GamepadIsAtachedSignal
        /// fired; each place that clears it also fires GamepadDisconnectSignal, so every change is
        /// announced.
        /// </summary>
        private bool _isAttached;
        private bool _isGamepadConnected;
        private string _profileName;
        private System.Action<InputDevice> _onDeviceAttached;
        private System.Action<InputDevice> _onDeviceDetached;

        private int _currentLevel;
        /// <summary>
        /// Half-width in degrees of the cone around the stick direction that FindNearestObject
        /// searches, so the cone spans 120 degrees.
        /// </summary>
        private readonly float _targetSearchRadius = 60.0f;
        /// <summary>
        /// Seconds left before the stick may move the selection again; Tick counts it down and
        /// SetDelay resets it.
        /// </summary>
        private float _delay = 0.25f;
        private float _pressDelay = 2.5f;

        [Inject]
        public GamepadInputManager(
            SignalBus signalBus,
            GameManager.GameManager gameManager,
            InputManagerSettings inputManagerSettings,
            WindowManager windowManager,
            GamePauseManager gamePauseManager,
            PuzzleManager.PuzzleManager puzzleManager,
            ISaveManager saveManager,
            ControllSettings controllSettings)
        {
            _puzzleManager = puzzleManager;
            _controllSettings = controllSettings;
            _signalBus = signalBus;
            _saveManager = saveManager;
            _gamePauseManager = gamePauseManager;
            _gameManager = gameManager;
            _inputManagerSettings = inputManagerSettings;
            _inputButtonBindings = new InputButtonBindings();
            _availableGameObjects = new List<GameObject>();
            _currentInputDevice = new InputDevice();
            _windowManager = windowManager;
            // Every bound action, keyed by its type; OnButtonPressed scans this map each frame.
            _playerActions = _inputButtonBindings.CreateWithDefaultBindings();
        }

        public void Dispose()
        {
            _signalBus.TryUnsubscribe<InputWindowsSignal>(OnSomeWindowOpen);
            _signalBus.TryUnsubscribe<GamepadRaycastSignal>(OnGamepadRaycast);
            _signalBus.TryUnsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus.TryUnsubscribe<CheckGamepadSignal>(OnGamepadCheck);
            InControl.InputManager.OnDeviceAttached -= _onDeviceAttached;
            InControl.InputManager.OnDeviceDetached -= _onDeviceDetached;
            _signalBus.TryUnsubscribe<InputFilterSignal>(x => { SetFilters(x.GameObjects); });
        }

        public void Initialize()
        {
            _signalBus.Subscribe<InputWindowsSignal>(OnSomeWindowOpen);
            _signalBus.Subscribe<GamepadRaycastSignal>(OnGamepadRaycast);
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus.Subscribe<CheckGamepadSignal>(OnGamepadCheck);
            _signalBus?.Subscribe<InputFilterSignal>(x => { SetFilters(x.GameObjects); });

            // These handlers are kept in fields so that Dispose can remove them.
            _onDeviceAttached = x => { _isGamepadConnected = true; };
            InControl.InputManager.OnDeviceAttached += _onDeviceAttached;

            // The detach handler acts only when gamepad control is enabled: it records the
            // detached device, announces the disconnect and clears the attached flag, and the next
            // Tick re-attaches Devices[0] if any device is still listed.
            _onDeviceDetached = x =>
            {
                if (_controllSettings.Gamepad)
                {
                    _currentInputDevice = x;
                    _isGamepadConnected = false;
                    _signalBus.Fire(new GamepadDisconnectSignal());
                    _isAttached = false;
                }
            };
            InControl.InputManager.OnDeviceDetached += _onDeviceDetached;
        }

        public bool IsAttached() { return _isAttached; }

        /// <summary>
        /// Reports connected as soon as InControl lists any device; this method never clears the
        /// flag, which only the detach handler does.
        /// </summary>
        public bool IsGamepadConnected()
        {
            if (InControl.InputManager.Devices.Count > 0)
            {
                _isGamepadConnected = true;
            }

            return _isGamepadConnected;
        }

        public void Tick()
        {

            // A missing device list and disabled gamepad control both count as detached: the
            // disconnect signal fires only on the change from attached, and the frame ends here.
            if (InControl.InputManager.Devices == null)
            {
                if (_isAttached == false)
                    return;

                _signalBus.Fire(new GamepadDisconnectSignal());
                _isAttached = false;
                return;
            }

            if (_controllSettings.Gamepad == false)
            {
                if (_isAttached == false)
                    return;

                _signalBus.Fire(new GamepadDisconnectSignal());
                _isAttached = false;
                return;
            }

            _inputDevice = InControl.InputManager.ActiveDevice;

            // The first listed device becomes the current gamepad, and the signal carries its
            // DeviceStyle.
            if (_isAttached == false && InControl.InputManager.Devices.Count > 0)
            {
                _currentInputDevice = InControl.InputManager.Devices[0];
                _isAttached = true;
                _signalBus.Fire(new GamepadIsAtachedSignal {DeviceType = _currentInputDevice.DeviceStyle});
            }

            // Button signals are forwarded in every state except level loading, but target
            // selection and Action1 below run only in gameplay.
            if (_isAttached == false || _gameManager.GetCurrentState() == GameState.LevelLoading)
                return;

            OnButtonPressed();

            if (_gameManager.GetCurrentState() != GameState.Gameplay)
                return;
            if (_activeGameObject == null || _activeGameObject.gameObject.activeSelf == false)
            {
                _activeGameObject = GetCurrentGameobject();
            }

            // Also reselect when the target's current state says its path is no longer attached;
            // the cast requires that state to be a BaseState.
            if (_activeGameObjectState != null && ((BaseState) _activeGameObjectState.CurrentState).PathSettings.Attached == false)
            {
                _activeGameObject = GetCurrentGameobject();
            }

            if (_delay > 0)
            {
                _delay -= Time.deltaTime;
            }

            // While a tutorial window is showing, the target is recomputed every frame, and
            // GetCurrentGameobject then always rebuilds the list from the filters and takes its
            // first entry.
            if (_isTutorialWindowOpen)
            {
                _activeGameObject = GetCurrentGameobject();
            }

            if (_inputDevice.IsActive)
            {
                // While the game is paused, the stick and Action1 are ignored unless a tutorial
                // window is open.
                if (_gamePauseManager.GamePaused && !_isTutorialWindowOpen)
                {
                    return;
                }


                // Every 0.3 s the target is recomputed from the stick, which at 60 fps is about
                // once every 18 frames.
                if (_delay <= 0.0f)
                {
                    _activeGameObject = GetCurrentGameobject();
                    SetDelay();
                }


                // Action1 stands in for a click: the events a pointer press would cause are all
                // fired in this one frame on the selected object.
                if (_inputDevice.Action1.WasPressed)
                {
                    // With nothing selected, a press still fires InputPreDownSignal, with a null
                    // object and no position.
                    if (_activeGameObject == null)
                    {
                        _signalBus.Fire(new InputPreDownSignal { GameObject = _activeGameObject });
                        return;
                    }


                    if (!_isWorkerBlocked)
                    {
                        //Handle first touch at worker\droppable target
                        if (CheckWorker(_activeGameObject) || CheckDroppable(_activeGameObject))
                        {
                            // Only a worker sets the block; a droppable target goes through the
                            // normal sequence below.
                            if (CheckWorker(_activeGameObject))
                            {
                                _isWorkerBlocked = true;
                            }
                        }
                    }


                    //Handle drag
                    _signalBus.Fire(new InputPreDownSignal
                        {GameObject = _activeGameObject, Position = _activeGameObject.transform.position});
                    _signalBus.Fire(new InputPreMovedSignal
                        {GameObject = _activeGameObject, CurrentPosition = _activeGameObject.transform.position});

                    // Only a worker press adds InputMovedSignal, so a worker receives PreDown,
                    // PreMoved, Moved, PreUp and then Out.
                    if (_isWorkerBlocked)
                    {
                        _signalBus.Fire(new InputMovedSignal
                            {GameObject = _activeGameObject, CurrentPosition = _activeGameObject.transform.position});
                    }

                    _signalBus.Fire(new InputPreUpSignal {GameObject = _activeGameObject});

                    // Handle return to idle for workers
                    if (CheckWorker(_activeGameObject) && _isWorkerBlocked)
                    {
                        // Clearing the selection makes the next Tick pick a new target, because a
                        // null target sends it through GetCurrentGameobject.
                        _signalBus.Fire(new InputOutSignal {GameObject = _activeGameObject});
                        _isWorkerBlocked = false;
                        _activeGameObject = null;
                        return;
                    }


                    // Any other target receives PreDown, PreMoved, PreUp, Down and Up, in that
                    // order.
                    _signalBus.Fire(new InputDownSignal {GameObject = _activeGameObject});
                    _signalBus.Fire(new InputUpSignal {GameObject = _activeGameObject});
                }
            }
        }


        /// <summary>
        /// Answers a CheckGamepadSignal by re-announcing the current state: attached with the
        /// device style, or disconnected when no device is attached or gamepad control is off.
        /// </summary>
        private void OnGamepadCheck()
        {
            if (_isAttached == true && _controllSettings.Gamepad)
            {
                _signalBus.Fire(new GamepadIsAtachedSignal {DeviceType = _currentInputDevice.DeviceStyle});
            }
            else
            {
                _signalBus.Fire<GamepadDisconnectSignal>();
            }
        }

        /// <summary>
        /// Reads whether Action1 on InControl's active device is held, using the control's
        /// conversion to bool.
        /// </summary>
        public bool IsPointerDown()
        {
            return InControl.InputManager.ActiveDevice.Action1;
        }

        /// <summary>
        /// There is no null check here, so callers need a selected object.
        /// </summary>
        public Vector3 GetPointerPosition()
        {
            return _activeGameObject.transform.position;
        }

        public void SetFilters(GameObject[] objs)
        {
            _filters = objs;
        }

        /// <summary>
        /// Gathers every Transform under each filter root, the roots included, and allows obj if it
        /// is one of them; with no filters every object passes. For example, filters [panel] whose
        /// children are A and B allow only panel, A and B.
        /// </summary>
        public bool IsObjectAllowed(GameObject obj)
        {
            List<Transform> transforms = new List<Transform>();
            _filters?.ForEach(x => { transforms.AddRange(x.transform.GetComponentsInChildren<Transform>()); });


            return transforms?.Any(x => x.gameObject == obj) == true || _filters == null || _filters.Length == 0;
        }

        /// <summary>
        /// Attaches a device if gamepad control is on and one is listed; without an attached device
        /// nothing else happens.
        /// </summary>
        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // The available list is rebuilt when gameplay is entered with a device attached; a
            // device found here is attached first.
            if (_isAttached == false && _controllSettings.Gamepad == true)
            {
                if (InControl.InputManager.Devices?.Count > 0)
                {
                    _currentInputDevice = InControl.InputManager.Devices[0];
                    _isAttached = true;
                    _signalBus.Fire(new GamepadIsAtachedSignal
                        {DeviceType = _currentInputDevice.DeviceStyle});
                }
                else
                {
                    return;
                }
            }
            else if (_isAttached == false)
            {
                return;
            }


            if (signal.NewGameState == GameState.Gameplay)
            {
                // Profile and level must be read before FindAvailableGameobjects, which uses them
                // to check the puzzle.
                _profileName = _saveManager.GetActiveStorageReference().DisplayName;
                _currentLevel = _saveManager.GetActiveStorage().GetCurrentLevel();
                FindAvailableGameobjects();
                // The first open TutorialWindow decides, and it counts only while it is showing.
                var window = _windowManager.OpenedWindows.Find(x => x as TutorialWindow);
                _isTutorialWindowOpen = window != null && window.IsShowing();
            }
        }

        /// <summary>
        /// Rebuilds the candidates from every StateController in the scene, whose order decides the
        /// default first entry. With a tutorial window open, only the filters decide. Otherwise an
        /// object needs an available path (normal or gamepad-target, or InControl's
        /// chooseInactiveObjects flag set), an interactable state, available light and a name other
        /// than "VillagerBuilding".
        /// </summary>
        private void FindAvailableGameobjects()
        {
            _availableGameObjects.Clear();
            var all = Object.FindObjectsOfType<StateController>();


            foreach (var item in all)
            {
                if (item == null)
                    continue;

                // Each controller's current state must be a BaseState, or this cast throws.
                var state = (BaseState) item.CurrentState;
                if (_isTutorialWindowOpen)
                {
                    if (IsObjectAllowed(item.gameObject))
                    {
                        _availableGameObjects.Add(item.gameObject);
                    }
                }
                else if (state.IsPathAvailable() || state.IsGamepadTargetPathAvailable() ||
                         InControl.InputManager.chooseInactiveObjects)
                {
                    if (state.IsInteractable())
                    {
                        if (item.name != "VillagerBuilding" && state.IsLightRealAvailable())
                        {
                            _availableGameObjects.Add(item.gameObject);
                        }
                    }
                }
            }

            // The puzzle piece is offered only while the save for this profile and level has it
            // uncollected and the scene's PuzzlePartEntity does too.
            if (_puzzleManager.CheckPuzzleCollectedOnLevel(_profileName, _currentLevel) == false)
            {
                var puzzleItem = Object.FindObjectOfType<PuzzlePartEntity>();
                if (puzzleItem != null)
                {
                    if (puzzleItem.GetComponent<PuzzlePartEntity>().IsPuzzleCollected() == false)
                    {
                        _availableGameObjects.Add(puzzleItem.gameObject);
                    }
                }
            }
        }


        /// <summary>
        /// Chooses the target. An inactive current target is swapped for the object that its
        /// parent's current state reports. With no target, a non-interactable state or a tutorial
        /// window open, the list is rebuilt and its first entry taken, or null is returned with a
        /// null GameobjectAvailableSignal when the list is empty. A centred stick keeps the target;
        /// otherwise the nearest candidate in the stick direction replaces it, and the signal fires
        /// only when the target changed.
        /// </summary>
        private GameObject GetCurrentGameobject()
        {
            Vector2 direction = _inputDevice.Direction.Vector;
            var source = _activeGameObject;
            
            if (source != null && source.gameObject.activeSelf == false)
            {
                // Requires the inactive object's parent to carry a StateController.
                source = _activeGameObject.transform.parent.GetComponent<StateController>().CurrentState
                    .GetGameObject();
                _signalBus.Fire(new GameobjectAvailableSignal {GameObject = source});
            }

            if (source == null || (source.GetComponent<StateController>()?.CurrentState != null &&
                                   ((BaseState) source.GetComponent<StateController>().CurrentState).Interactable == false || _isTutorialWindowOpen))
            {
                FindAvailableGameobjects();

                if (_availableGameObjects.Count == 0)
                {
                    _signalBus.Fire(new GameobjectAvailableSignal {GameObject = null});
                    return null;
                }

                source = _availableGameObjects[0];
                _activeGameObjectState = source.GetComponent<StateController>();
                _signalBus.Fire(new GameobjectAvailableSignal {GameObject = source});

                return source;
            }

            if (direction == Vector2.zero)
            {
                _activeGameObjectState = source.GetComponent<StateController>();

                return source;
            }

            FindAvailableGameobjects();

            var newPosition = FindNearestObject(direction);

            // When no candidate lies inside the cone, the current target stays.
            if (newPosition != null)
            {
                source = newPosition;
            }

            if (source != _activeGameObject)
            {
                _signalBus.Fire(new GameobjectAvailableSignal {GameObject = source});
            }

            _activeGameObjectState = source.GetComponent<StateController>();

            return source;
        }

        /// <summary>
        /// Picks the closest candidate within plus or minus _targetSearchRadius degrees of the
        /// stick angle. Mathf.DeltaAngle gives the shortest difference, so wraparound works: with a
        /// stick angle of 350, a target at 20 differs by 30 and qualifies, while one at 60 differs
        /// by 70 and does not. The current target, filtered-out objects and zero-distance objects
        /// are skipped, as is every object when nothing is selected, so the result may be null.
        /// </summary>
        private GameObject FindNearestObject(Vector2 direction)
        {
            GameObject radialResult = null;
            float drectionDistance = float.MaxValue;


            foreach (GameObject targetGameobject in _availableGameObjects)
            {
                GameObject gameObject = targetGameobject;
                if (gameObject == null || _activeGameObject == null || gameObject == _activeGameObject ||
                    !IsObjectAllowed(gameObject))
                    continue;


                float directAngle = Utility.VectorToAngle(direction);
                // The target angle is the z rotation that turns the offset toward the target onto
                // world up, compared below with the stick angle from Utility.VectorToAngle.
                float targetAngle = Quaternion.FromToRotation(
                    gameObject.transform.position - _activeGameObject.transform.position, Vector3.up).eulerAngles.z;
                // Distance is measured in the XY plane, since the positions convert to Vector2.
                float distance = Vector2.Distance(_activeGameObject.transform.position,
                    gameObject.transform.position);


                Vector2 angleRange = new Vector2(Utility.NormalizeAngle(directAngle - _targetSearchRadius),
                    Utility.NormalizeAngle(directAngle + _targetSearchRadius));


                if (Mathf.Abs(Mathf.DeltaAngle(directAngle, targetAngle)) <= _targetSearchRadius)
                {
                    if (distance < drectionDistance && distance != 0.0f)
                    {
                        drectionDistance = distance;
                        radialResult = gameObject;
                    }
                }
            }

            return radialResult;
        }

        private void OnGamepadRaycast(GamepadRaycastSignal signal)
        {
            Raycast(signal.GameobjectPosition);
        }

        /// <summary>
        /// Window changes are ignored while no gamepad is attached.
        /// </summary>
        private void OnSomeWindowOpen(InputWindowsSignal signal)
        {
            if (IsAttached() == false) return;

            _isSomeWindowOpen = signal.IsWindowOpen;

            var window = _windowManager.OpenedWindows.Find(x => x as TutorialWindow);
            _isTutorialWindowOpen = window != null && window.IsShowing();
        }

        /// <summary>
        /// A press fires InputKeyDownSignal with the window flag recomputed from the count of open
        /// windows. A release fires InputKeyUpSignal only for Up and Down, using the last stored
        /// flag. Releasing the action whose enum value is 0 also fires InputPreUpSignal with a null
        /// object.
        /// </summary>
        private void OnButtonPressed()
        {
            foreach (KeyValuePair<PlayerActionTypes, PlayerAction> playerAction in _playerActions)
            {
                if (playerAction.Value.WasPressed)
                {
                    _isSomeWindowOpen = _windowManager.OpenedWindows.Count > 0;
                    _signalBus.Fire(new InputKeyDownSignal() {ActionType = playerAction.Key, IsSomeWindowOpen = _isSomeWindowOpen});
                }

                if (playerAction.Value.WasReleased)
                {
                    if (playerAction.Key == PlayerActionTypes.Down || playerAction.Key == PlayerActionTypes.Up)
                    {
                        if (playerAction.Value.WasReleased)
                        {
                            _signalBus.Fire(new InputKeyUpSignal()
                                {ActionType = playerAction.Key, IsSomeWindowOpen = _isSomeWindowOpen});
                        }
                    }


                    if (playerAction.Key == 0)
                    {
                        if (playerAction.Value.WasReleased)
                        {
                            _signalBus.Fire(new InputPreUpSignal {GameObject = null});
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Casts a circle of the configured radius at the given point with no direction and keeps
        /// hits on interactable objects. After sorting with RaycastHit2DComparer, the first hit,
        /// redirected through any InputProxy, receives InputPreDownSignal. A radius of zero or less
        /// does nothing.
        /// </summary>
        private void Raycast(Vector2 cursorPosition)
        {
            if (_inputManagerSettings.RaycastRadius > 0)
            {
                var raycastHit2Ds = Physics2D.CircleCastAll(cursorPosition, _inputManagerSettings.RaycastRadius,
                        Vector2.zero)
                    .Where(x => x.collider != null && CheckInteractableObject(x.collider.gameObject)).ToList();
                raycastHit2Ds.Sort(new InputManager.RaycastHit2DComparer());
                if (raycastHit2Ds.Count > 0)
                {
                    _signalBus.Fire(new InputPreDownSignal {GameObject = GetTargetGameObject(raycastHit2Ds[0].collider.gameObject)});
                }
            }
        }
        
        /// <summary>
        /// An InputProxy on the hit object redirects input to its Target; without one, the hit
        /// object itself is used.
        /// </summary>
        private GameObject GetTargetGameObject(GameObject source)
        {
            var inputProxy = source?.GetComponent<InputProxy>();

            if (inputProxy == null)
            {
                return source;
            }

            return inputProxy.Target;
        }

        /// <summary>
        /// Unity's conversion of go to bool rejects null and destroyed objects before the component
        /// is queried.
        /// </summary>
        private static bool CheckDroppable(GameObject go)
        {
            return go && go.GetComponent<IDroppableTarget>() != null &&
                   go.GetComponent<IDroppableTarget>().IsDroppableState() == true;
        }

        private static bool CheckWorker(GameObject go)
        {
            return go && go.GetComponent<IWorker>() != null;
        }

        /// <summary>
        /// Acts only when the argument is the current target, counting _pressDelay down on each
        /// call. Once it has run out, a target that is neither worker nor droppable gets
        /// InputOutSignal and then InputOverSignal.
        /// </summary>
        private void SetHoveredObject(GameObject gameObject)
        {
            GameObject oldGameObject = gameObject;

            if (_activeGameObject == oldGameObject)
            {
                if (_pressDelay <= 0f)
                {
                    if (_activeGameObject != null && !CheckWorker(_activeGameObject) &&
                        !CheckDroppable(_activeGameObject))
                    {
                        _signalBus.Fire(new InputOutSignal {GameObject = oldGameObject});
                    }

                    if (!CheckWorker(oldGameObject) && !CheckDroppable(oldGameObject))
                    {
                        _activeGameObject = oldGameObject;
                        if (_activeGameObject != null)
                        {
                            _signalBus.Fire(new InputOverSignal {GameObject = oldGameObject});
                        }
                    }
                }
                else
                {
                    _pressDelay -= Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// Restarts the navigation interval at 0.3 s, longer than the initial 0.25 s.
        /// </summary>
        public void SetDelay()
        {
            _delay = 0.3f;
        }

        /// <summary>
        /// An object counts as interactable if it carries a worker, interactable-target,
        /// puzzle-part or jigsaw component; go must not be null.
        /// </summary>
        public bool CheckInteractableObject(GameObject go)
        {
            return go.GetComponent<IWorker>() != null || go.GetComponent<IInteractableTarget>() != null ||
                   go.GetComponent<PuzzlePartEntity>() != null || go.GetComponent<JigsawPart>() != null;
        }
    }
}
