/*
 * Registers the input system with Zenject: it declares every input signal type, binds the
 * InputManagerSettings asset, and creates the input managers as eager singletons. The manager for
 * pointer input is chosen by whether tests are running. The remaining classes are plain payloads
 * carried on the SignalBus; most hold the GameObject an input event concerns, and that field can
 * be null when the pointer is over nothing.
 */
using Game.Entities.Worker.Signals;
using Game.Helpers;
using Game.Managers.InputManager.Settings;
using Game.Tests.Utils;
using Game.UI.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Managers.InputManager
{
    /// <summary>
    /// The attribute adds an entry to Unity's asset creation menu, so this installer exists as a
    /// ScriptableObject asset whose Settings field is set in the inspector.
    /// </summary>
    [CreateAssetMenu(fileName = "InputManagerInstaller", menuName = "Installers/InputManagerInstaller")]
    public class InputManagerInstaller : ScriptableObjectInstaller<InputManagerInstaller>
    {
        public InputManagerSettings Settings;

        public override void InstallBindings()
        {
            // Zenject's SignalBus rejects firing or subscribing to a signal type that was never
            // declared, so every payload class sent through it needs a line here.
            Container.DeclareSignal<InputPreDownSignal>();
            Container.DeclareSignal<InputDownSignal>();
            Container.DeclareSignal<InputKeyDownSignal>();
            Container.DeclareSignal<InputKeyUpSignal>();
            Container.DeclareSignal<InputPreUpSignal>();
            Container.DeclareSignal<InputUpSignal>();
            Container.DeclareSignal<InputOverSignal>();
            Container.DeclareSignal<InputOutSignal>();
            Container.DeclareSignal<GameobjectAvailableSignal>();
            Container.DeclareSignal<InputMovedSignal>();
            Container.DeclareSignal<InputPreMovedSignal>();
            Container.DeclareSignal<InputToggleSignal>();
            Container.DeclareSignal<GamepadIsAtachedSignal>();
            Container.DeclareSignal<GamepadDisconnectSignal>();
            Container.DeclareSignal<CheckGamepadSignal>();
            Container.DeclareSignal<GamepadRaycastSignal>();
            Container.DeclareSignal<InputFilterSignal>();
            Container.DeclareSignal<InputDelaySignal>();
            Container.DeclareSignal<InputWindowsSignal>();
            Container.DeclareSignal<WorkerDragedSignal>();
            Container.DeclareSignal<WorkerDropedSignal>();
            Container.DeclareSignal<InputUIBlockedSignal>();
            Container.DeclareSignal<InputUIUnblockedSignal>();

            // Binds the asset instance itself, so the managers' constructors receive these exact
            // settings, such as the RaycastRadius read by MouseInputManager.
            Container.BindInstance(Settings);

            // In test mode the test manager takes the mouse manager's place; the gamepad manager,
            // which the settings window needs, runs beside either.
            if (TestDetector.CheckTestMode())
            {
                // BindInterfacesAndSelfTo also binds the interfaces the manager implements,
                // letting Zenject drive its Initialize, Tick and Dispose; NonLazy builds it at
                // startup instead of on first request.
                Container.BindInterfacesAndSelfTo<TestInputManager>().AsSingle().NonLazy();
            }
            else
            {
                Container.BindInterfacesAndSelfTo<MouseInputManager>().AsSingle().NonLazy();
            }
            Container.BindInterfacesAndSelfTo<GamepadInputManager>().AsSingle().NonLazy();
        }
    }

    public class InputPreDownSignal
    {
        public GameObject GameObject;
        /// <summary>
        /// World-space point under the cursor at the press, converted through the main camera.
        /// </summary>
        public Vector2 Position;
    }

    public class InputKeyDownSignal
    {
        public PlayerActionTypes ActionType;
        public bool IsSomeWindowOpen;
    }

    public class InputKeyUpSignal
    {
        public PlayerActionTypes ActionType;
        public bool IsSomeWindowOpen;
    }

    public class GamepadIsAtachedSignal
    {
        public InControl.InputDeviceStyle DeviceType;
    }

    public class CheckGamepadSignal
    {
    }

    public class GameobjectAvailableSignal
    {
        public GameObject GameObject;
    }

    public class GamepadDisconnectSignal
    {
    }

    public class GamepadRaycastSignal
    {
        public Vector2 GameobjectPosition;
    }

    public class InputDownSignal
    {
        public GameObject GameObject;
    }

    public class InputPreUpSignal
    {
        public GameObject GameObject;
    }

    public class InputUpSignal
    {
        public GameObject GameObject;
    }

    public class InputOverSignal
    {
        public GameObject GameObject;
    }

    public class InputOutSignal
    {
        public GameObject GameObject;
    }

    /// <summary>
    /// A null or empty GameObjects array lifts the filter; otherwise the mouse raycast can hit only
    /// these objects and their child transforms.
    /// </summary>
    public class InputFilterSignal
    {
        public GameObject[] GameObjects;
    }

    public class InputDelaySignal
    {
        /// <summary>
        /// Seconds during which MouseInputManager ignores mouse input; it counts down by
        /// Time.deltaTime each frame.
        /// </summary>
        public float Timeout;
    }

    /// <summary>
    /// Sent on every frame the button is held, whereas InputMovedSignal is sent only while a worker
    /// is being dragged; both positions are world coordinates.
    /// </summary>
    public class InputPreMovedSignal
    {
        public GameObject GameObject;
        public Vector2 CurrentPosition;
    }

    public class InputMovedSignal
    {
        public GameObject GameObject;
        public Vector2 CurrentPosition;
    }

    public class InputUIBlockedSignal
    {
        public IUIElement Element;
    }

    public class InputUIUnblockedSignal
    {
        public IUIElement Element;
    }
    

    public class InputWindowsSignal
    {
        public bool IsWindowOpen;
    }

    public class InputToggleSignal
    {
        public bool Toggle;
    }
}
