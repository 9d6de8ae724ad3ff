/*
 * Moves a cursor sprite with the active gamepad's direction input and drags jigsaw pieces with it.
 * Pressing Accept fires a raycast signal at the cursor position; when a pre-down signal names an
 * object with a JigsawPart, the grab offset is stored and each tick moves the piece until the
 * pre-up signal releases it. Gamepad attach and disconnect signals show or hide the cursor and
 * switch ticking on or off. Construct must run before Initialize, since subscriptions need the
 * injected signal bus, and Dispose removes the same five subscriptions.
 */
using Game.Entities.Puzzle;
using Game.Managers.CameraManager;
using Game.Managers.InputManager;
using Game.Managers.PuzzleManager;
using InControl;
using UnityEngine;
using Zenject;

namespace Game.Entities.Settings
{
    public class GamepadPuzzleCursor : MonoBehaviour, ITickable, IInitializable, System.IDisposable
    {
        private MainCamera        _maincamera;
        private Camera            _camera;
        private SignalBus         _signalBus;
        private GameObject        _cursor;
        private JigsawPart        _puzzlePart;
        private InputDevice       _inputDevice;
        private PuzzleManager     _puzzleManager;
        private Vector3           _inputDirection;
        /// <summary>
        /// Base position the next tick's step is added to; after AlignToScreen it holds the clamped
        /// position rather than the raw one.
        /// </summary>
        private Vector3           _startPos;
        /// <summary>
        /// Cursor-to-piece vector taken at grab time, so the piece keeps its place under the cursor
        /// instead of snapping its pivot to it.
        /// </summary>
        private Vector3           _offset;
        /// <summary>
        /// Multiplies the per-tick step; with 1, full stick deflection moves the cursor 0.2 world
        /// units each tick.
        /// </summary>
        private readonly float    _sensitivity = 1f;
        private Vector2           _direction;
        private bool              _isActive    = false;
        private bool              _isDrag;

        [Inject]
        private void Construct(MainCamera mainCamera, SignalBus signalBus, PuzzleManager puzzleManager)
        {
            _signalBus     = signalBus;
            _maincamera    = mainCamera;
            _camera        = _maincamera.GetView();
            _cursor        = this.gameObject;
            _puzzleManager = puzzleManager;
            // The cursor starts visible and active only if the puzzle manager has it enabled.
            _isActive      = _puzzleManager.IsCursorEnabled;
            _cursor.GetComponent<SpriteRenderer>().enabled = _isActive;
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
            _signalBus.Unsubscribe<InputPreUpSignal>(OnInputUp);
            _signalBus.Unsubscribe<InputPreDownSignal>(OnInputPreDown);
            _signalBus.Unsubscribe<GamepadIsAtachedSignal>(OnGamepadAttached);
            _signalBus.Unsubscribe<GamepadDisconnectSignal>(OnGamepadDisconnected);
        }

        public void Initialize()
        {
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
            _signalBus.Subscribe<InputPreUpSignal>(OnInputUp);
            _signalBus.Subscribe<GamepadIsAtachedSignal>(OnGamepadAttached);
            _signalBus.Subscribe<GamepadDisconnectSignal>(OnGamepadDisconnected);
            _signalBus.Subscribe<InputPreDownSignal>(OnInputPreDown);
        }

        public void Tick()
        {
            if (_isActive)
            {
                if (_puzzlePart != null)
                {
                    // The piece follows the cursor position from before this tick's move, minus
                    // the grab offset.
                    _puzzlePart.UpdatePosition(transform.position - _offset);
                }
                _inputDevice     = InControl.InputManager.ActiveDevice;
                _direction.x     = _inputDevice.Direction.Vector.x;
                _direction.y     = _inputDevice.Direction.Vector.y;
                // The step is per tick and not scaled by frame time: a stick at (1, 0) moves the
                // cursor 0.2 units right each tick.
                _inputDirection  = _direction * 0.2f;
                _cursor.transform.position = _startPos + _inputDirection * _sensitivity;
                // AlignToScreen replaces this with the clamped point, so a move past the screen
                // edge is pulled back on the next tick rather than this one.
                _startPos        = _cursor.transform.position;
                AlignToScreen();
            }
        }

        private void OnGamepadAttached()
        {
            _cursor.GetComponent<SpriteRenderer>().enabled = true;
            _isActive                                      = true;
        }

        private void OnGamepadDisconnected()
        {
            _cursor.GetComponent<SpriteRenderer>().enabled = false;
            _isActive                                      = false;
        }

        public void OnInputDown(InputKeyDownSignal signal)
        {       
            // Other action types are ignored.
            if (signal.ActionType == PlayerActionTypes.Accept)
            { 
                _signalBus.Fire(new GamepadRaycastSignal { GameobjectPosition = transform.position });
            }
        }

        public void OnInputPreDown(InputPreDownSignal signal)
        {
            if (signal.GameObject)
            {
                // An object without a JigsawPart sets this to null, so nothing is dragged.
                _puzzlePart = signal.GameObject.GetComponent<JigsawPart>();
                if (_puzzlePart != null)
                {
                    _offset = transform.position - _puzzlePart.transform.position;
                }
            }
        }

        public void OnInputUp(InputPreUpSignal signal)
        {
            // Any pre-up signal releases the piece, whatever object it names.
            _puzzlePart = null;
        }

        public void AlignToScreen()
        {
            // Clamping works in screen pixels: x stays within 0 to the screen width and y within 0
            // to 80% of the height, so on a 1080-pixel-high screen y stops at 864.
            Vector3 screenPoint = _camera.WorldToScreenPoint(transform.position);
            if (screenPoint.x < 0)
            {
                screenPoint.x = 0;
            }
            if (screenPoint.x > Screen.width)
            {
                screenPoint.x = Screen.width;
            }
            if (screenPoint.y < 0)
            {
                screenPoint.y = 0;
            }
            if (screenPoint.y > Screen.height*0.8f)
            {
                screenPoint.y = Screen.height*0.8f;
            }
            // z still holds the depth from WorldToScreenPoint, so the round trip keeps the
            // cursor's original distance from the camera.
            Vector3 position = _camera.ScreenToWorldPoint(screenPoint);
            _startPos        = position;
        }
    }
}
