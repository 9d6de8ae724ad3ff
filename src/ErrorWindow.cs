/*
 * Shows a localized error message with one confirm button. Injection adds a hidden CanvasGroup,
 * registers the window with WindowManager and starts listening for input. Show fills the header
 * and body from keys under "ui.window.error." and fades the window in, allowing clicks only once
 * the fade ends. Confirming by button or by the gamepad Accept action plays a click sound, runs an
 * optional callback passed to Show and asks WindowManager to hide the window.
 */
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.Cabinet;
using Game.Managers.InputManager;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.UI.Buttons;
using Game.UI.Windows;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.Signals;
using Zenject;

public class ErrorWindow : MonoBehaviour, IWindow
{
    private CanvasGroup _canvasGroup;

    [SerializeField]
    protected Text _errorText;

    private GamepadIcon _gamepadIcon;

    [SerializeField]
    private Text _headerText;

    protected LocalizationSystem _localizationSystem;

    private System.Action _okCallback;

    protected SignalBus _signalBus;

    private WindowManager _windowManager;

    [SerializeField]
    private Button _yesButton;

    protected string _localKitPreffix = "ui.window.error.";

    /// <summary>
    /// args[0] is the header key suffix and args[1] the body suffix, so at least two arguments are
    /// required: Show("title", "save") reads "ui.window.error.title" and "ui.window.error.save". A
    /// third argument, if given, must be a System.Action.
    /// </summary>
    public void Show(params object[] args)
    {
        EventSystem.current.SetSelectedGameObject(null);
        _errorText.text = _localizationSystem._($"{_localKitPreffix}{args[1]}");
        _headerText.text = _localizationSystem._($"{_localKitPreffix}{args[0]}");
        if (args.Length > 2)
        {
            _okCallback = (System.Action)args[2];
        }

        _signalBus.Fire(new InputWindowsSignal
        {
            IsWindowOpen = true
        });
        // Completing pending tweens first lets an unfinished fade-out run its callback, which
        // deactivates the object, before the object is activated again below.
        DOTween.Complete(_canvasGroup);
        DOTween.Complete(base.transform);
        base.gameObject.SetActive(true);
        // Input and raycasts stay blocked until the 0.2 s fade finishes, so IsShowing is false
        // during the fade-in.
        _canvasGroup.DOFade(1f, 0.2f).OnComplete(delegate
        {
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
        });
        _gamepadIcon?.GetGamepadIconImage(_yesButton, PlayerActionTypes.Accept);
        _signalBus?.TryFire(new OpenWindowSignal());
    }

    public void Hide()
    {
        DOTween.Complete(_canvasGroup);
        // Clearing the callback here keeps it from carrying over to a later Show that passes only
        // two arguments.
        _okCallback = null;
        _canvasGroup.DOFade(0f, 0.1f).OnComplete(delegate
        {
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            base.gameObject.SetActive(false);
        });
    }

    public bool IsShowing()
    {
        return _canvasGroup.interactable;
    }

    public void Initialize()
    {
        base.gameObject.SetActive(false);
    }

    public void OnInputDown(InputKeyDownSignal signal)
    {
        // All four conditions must hold, so Accept presses during the fade-in, or while this
        // window is inactive, are ignored.
        if (signal.ActionType == PlayerActionTypes.Accept && signal.IsSomeWindowOpen && base.gameObject.activeSelf && IsShowing())
        {
            _signalBus.Fire(new Game.Managers.AudioManager.Signals.UIAudioPlaySignal
            {
                AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
            });
            OnYesClick();
        }
    }

    [Inject]
    public void Construct(WindowManager windowManager, LocalizationSystem localizationSystem, SignalBus signalBus, GamepadIcon gamepadIconProvider, CabinetManager cabinetManager)
    {
        _localizationSystem = localizationSystem;
        _signalBus = signalBus;
        _windowManager = windowManager;
        _gamepadIcon = gamepadIconProvider;
        _canvasGroup = base.gameObject.AddComponent<CanvasGroup>();
        _canvasGroup.alpha = 0f;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
        _windowManager.RegisterWindow(this);
        _yesButton.onClick.AddListener(OnYesClick);
        _yesButton.onClick.AddListener(delegate
        {
            _signalBus.Fire(new Game.Managers.AudioManager.Signals.UIAudioPlaySignal
            {
                AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
            });
        });
        _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
    }

    private void OnYesClick()
    {
        _okCallback?.Invoke();
        _windowManager.Hide(this);
    }

    private void OnDestroy()
    {
        _yesButton.onClick.RemoveAllListeners();
        _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
    }
}
