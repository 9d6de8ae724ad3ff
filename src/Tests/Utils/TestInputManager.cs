/*
 * Stands in for real input in tests: pointer position and button state come from Click calls
 * instead of a device. On each Tick it raycasts at the simulated position, tracks the hovered
 * object and fires over and out signals when it changes. It then fires down and up signals once
 * for flags set since the last Tick. The instant Click sets both flags, so the next Tick fires
 * down and then up on the same hovered object. The timed Click runs a coroutine that keeps
 * IsPointerDown true until its length has run out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Helpers;
using Game.Managers.AsyncManager;
using Game.Managers.CameraManager;
using Game.Managers.InputManager;
using Game.Managers.InputManager.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Game.Tests.Utils
{
    public class TestInputManager : IInputManager, IInitializable, ITickable
    {
        private readonly AsyncManager _asyncManager;
        private readonly SignalBus _signalBus;
        private readonly MainCamera _mainCamera;

        private GameObject _activeGameObject;

        private bool _isPointerDown;
        private bool _isPointerDownOneFrame;
        private bool _isPointerUpOneFrame;
        private Vector3 _pointerPosition;

        private GameObject[] _filters;

        public TestInputManager(SignalBus signalBus, MainCamera mainCamera, AsyncManager asyncManager)
        {
            _signalBus   = signalBus;
            _mainCamera  = mainCamera;
            _asyncManager = asyncManager;
        }

        public void Initialize()
        {
            _mainCamera.GetView();
        }

        public Vector3 GetPointerPosition()
        {
            return _pointerPosition;
        }

        public bool IsPointerDown()
        {
            return _isPointerDown;
        }

        public bool IsObjectAllowed(GameObject obj)
        {
            var transforms = new List<Transform>();
            _filters?.ForEach(x => transforms.AddRange(x?.transform.GetComponentsInChildren<Transform>()));
            // With no filters every object is allowed; otherwise only filter objects and their
            // child objects pass, and an empty filter array allows nothing.
            return transforms?.Any(x => x.gameObject == obj) == true || _filters == null;
        }

        public bool IsPointerOverUI()
        {
            return false;
        }

        public void SetFilters(GameObject[] objs)
        {
            _filters = objs;
        }

        public void Tick()
        {
            // Without an EventSystem the UI check is skipped; when UI is under the pointer, world
            // objects are not hovered.
            if (EventSystem.current == null || IsPointerOverUIGameObject() == false)
            {
                var ray2D = new Ray2D(_pointerPosition, Vector2.zero);
                // A zero direction makes the 2D raycast hit colliders that overlap the point; the
                // pointer's z is dropped.
                var hit   = Physics2D.Raycast(ray2D.origin, Vector2.zero);
                // A collider with an InputProxy sends the hover to the proxy's target instead.
                SetHoveredObject(hit.collider != null ? GetTargetGameObject(hit.collider.gameObject) : null);
            } else
            {
                SetHoveredObject(null);
            }

            // Hover is updated first, so down and up go to the object at the new click position,
            // and down always fires before up in the same Tick.
            if (_isPointerDownOneFrame)
            {
                _signalBus.Fire(new InputDownSignal {GameObject = _activeGameObject});
            }

            if (_isPointerUpOneFrame)
            {
                _signalBus.Fire(new InputUpSignal {GameObject = _activeGameObject});
            }

            // Clearing the flags makes each signal fire only once per click.
            _isPointerDownOneFrame = false;
            _isPointerUpOneFrame   = false;
        }

        /// <summary>
        /// IsPointerDown stays false here; only the down and up signals report this click.
        /// </summary>
        internal void Click(Vector3 position)
        {
            _pointerPosition = position;
            _isPointerDownOneFrame = true;
            _isPointerUpOneFrame   = true;
        }

        public Coroutine Click(float length, Vector3 position)
        {
            return _asyncManager.StartCoroutine(_Click(length, position));
        }

        private bool IsPointerOverUIGameObject()
        {
            var raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) {position = _pointerPosition}, raycastResults);
            return raycastResults.Count > 0;
        }

        /// <summary>
        /// The body runs at once up to the first yield, so a length of zero or less sets the up
        /// flag in the same call, before the next Tick.
        /// </summary>
        private IEnumerator _Click(float length, Vector3 position)
        {
            _pointerPosition       = position;
            _isPointerDown         = true;
            _isPointerDownOneFrame = true;

            // Example: a length of 0.5 with a frame time of 0.2 goes 0.3, 0.1, -0.1, so the loop
            // yields three frames before release.
            while (length > 0f)
            {
                length -= Time.deltaTime;
                yield return null;
            }

            _isPointerUpOneFrame   = true;
            _isPointerDown         = false;
        }

        private static GameObject GetTargetGameObject(GameObject source)
        {
            var proxy = source.GetComponent<InputProxy>();
            return proxy == null ? source : proxy.Target;
        }

        private void SetHoveredObject(GameObject gameObject)
        {
            // A new hovered object fires out for the old object and then over for the new one; the
            // same object fires nothing.
            if (_activeGameObject == gameObject)
            {
                return;
            }

            if (_activeGameObject != null)
            {
                _signalBus.Fire(new InputOutSignal() {GameObject = _activeGameObject});
            }

            _activeGameObject = gameObject;

            if (_activeGameObject != null)
            {
                _signalBus.Fire(new InputOverSignal() {GameObject = _activeGameObject});
            }
        }
    }
}
