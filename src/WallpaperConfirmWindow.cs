/*
 * Asks the player to confirm setting a desktop wallpaper and applies it on Yes. Show takes the
 * wallpaper index, fills in localized header and message text, and fades the window in through a
 * CanvasGroup added during injection. The buttons accept clicks only after the fade ends. Yes and
 * No can come from the buttons or from the gamepad Accept and Reject actions, each with a click
 * sound, and both end by asking WindowManager to hide the window. The text is refreshed whenever a
 * LocalizationChangedSignal arrives.
 */
using DG.Tweening;
using Game.Managers.AsyncManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.Cabinet;
using Game.Managers.InputManager;
using Game.Systems.LocalizationSystem;
using Game.Systems.Wallpapers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.Helpers;
using Game.UI.Buttons;
using Game.UI.Windows;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.Signals;
using Zenject;

public class WallpaperConfirmWindow : MonoBehaviour, IWindow
{
    private CanvasGroup _canvasGroup;

    [SerializeField]
    protected Text _confirmText;

    /// <summary>
    /// Holds the index passed to Show as text; it must parse as an integer when Yes is confirmed.
    /// </summary>
    private string _currentWallpaper;

    private GamepadIcon _gamepadIcon;

    [SerializeField]
    private Text _header;

    protected LocalizationSystem _localizationSystem;

    protected string _localKitPreffix = "ui.window.wallapapers.";

    [SerializeField]
    private Button _noButton;

    protected SignalBus _signalBus;

    private WindowManager _windowManager;

    [SerializeField]
    private Button _yesButton;
    private AsyncManager _asyncManager;

    /// <summary>
    /// args[0] may be any value whose ToString gives the index. Show(3) stores "3", and Yes later
    /// loads "Wallpapers/3.jpg".
    /// </summary>
    public void Show(params object[] args)
    {
        _currentWallpaper = args[0].ToString();
        EventSystem.current.SetSelectedGameObject(null);
        Localize();
        _signalBus.Fire(new InputWindowsSignal
        {
            IsWindowOpen = true
        });
        // Completing pending tweens first lets a running fade-out finish and deactivate the object
        // before the object is reactivated below.
        DOTween.Complete(_canvasGroup);
        DOTween.Complete(base.transform);
        base.gameObject.SetActive(true);
        _canvasGroup.DOFade(1f, 0.2f).OnComplete(delegate
        {
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
        });
        _gamepadIcon?.GetGamepadIconImage(_noButton, PlayerActionTypes.Reject);
        _gamepadIcon?.GetGamepadIconImage(_yesButton, PlayerActionTypes.Accept);
        _signalBus?.TryFire(new OpenWindowSignal());
    }

    public void Hide()
    { 
        DOTween.Complete(_canvasGroup);
        _canvasGroup.DOFade(0f, 0.1f).OnComplete(delegate
        {
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            base.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// True only from the end of the fade-in until the end of the fade-out.
    /// </summary>
    public bool IsShowing()
    {
        return _canvasGroup.interactable;
    }

    public void Initialize()
    {
        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// Virtual so a derived window can supply its own text. It is also called on every
    /// LocalizationChangedSignal.
    /// </summary>
    protected virtual void Localize()
    {
        _header.text = _localizationSystem._(_localKitPreffix + "confirm.header");
        _confirmText.text = _localizationSystem._(_localKitPreffix + "confirm.inform");
    }

    public void OnInputDown(InputKeyDownSignal signal)
    {
        // Each signal carries one action type, so at most one of the two branches runs per press.
        if (signal.ActionType == PlayerActionTypes.Reject && signal.IsSomeWindowOpen && base.gameObject.activeSelf && IsShowing())
        {
            _signalBus.Fire(new UIAudioPlaySignal
            {
                AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
            });
            OnNoClick();
        }
        if (signal.ActionType == PlayerActionTypes.Accept && signal.IsSomeWindowOpen && base.gameObject.activeSelf && IsShowing())
        {
            _signalBus.Fire(new UIAudioPlaySignal
            {
                AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
            });
            OnYesClick();
        }
    }

    [Inject]
    public void Construct(WindowManager windowManager, LocalizationSystem localizationSystem, SignalBus signalBus, GamepadIcon gamepadIconProvider, CabinetManager cabinetManager, AsyncManager asyncManager)
    {
        _asyncManager = asyncManager;
        _localizationSystem = localizationSystem;
        _signalBus = signalBus;
        _windowManager = windowManager;
        _gamepadIcon = gamepadIconProvider;
        _canvasGroup = base.gameObject.AddComponent<CanvasGroup>();
        _canvasGroup.alpha = 0f;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
        _windowManager.RegisterWindow(this);
        _noButton.onClick.AddListener(OnNoClick);
        _noButton.onClick.AddListener(delegate
        {
            _signalBus.Fire(new UIAudioPlaySignal
            {
                AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
            });
        });
        _yesButton.onClick.AddListener(OnYesClick);
        _yesButton.onClick.AddListener(delegate
        {
            _signalBus.Fire(new UIAudioPlaySignal
            {
                AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
            });
        });
        _signalBus.Subscribe<LocalizationChangedSignal>(Localize);
        _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
    }

    private void OnNoClick()
    {
        _windowManager.Hide(this);
    }

    private void OnYesClick()
    {
        // int.Parse throws on text that is not an integer, and in that case the window is not
        // hidden.
        SetWallpaperInternal(int.Parse(_currentWallpaper));
        _windowManager.Hide(this);
    }

    private void SetWallpaperInternal(int idx)
    {
        // PathHelper resolves the relative file path, and the image is applied with the Stretched
        // style.
        WallpapersWin32.Set(PathHelper.GetPath($"Wallpapers/{idx}.jpg"), WallpapersWin32.Style.Stretched);
    }

    private void OnDestroy()
    {
        _noButton.onClick.RemoveAllListeners();
        _yesButton.onClick.RemoveAllListeners();
        _signalBus.Unsubscribe<LocalizationChangedSignal>(Localize);
        _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
    }
}
