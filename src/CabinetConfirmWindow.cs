/*
 * Confirms the purchase of a cabinet item. Construct, run by Zenject injection, stores services,
 * adds a hidden CanvasGroup, registers with the WindowManager, and routes both button clicks and
 * gamepad Accept/Reject input to the same yes/no handlers, each paired with a click sound. Show
 * takes the item key and price as its first two arguments, fills the texts and fades in over 0.2
 * s. Hide fades out over 0.1 s and deactivates the object at the end. Yes hides the window only if
 * CabinetManager.TryBuy succeeds, and calls UnlockItem first; No just hides it.
 */
using DG.Tweening;
using Game.Managers.AudioManager.Signals;
using Game.Managers.Cabinet;
using Game.Managers.InputManager;
using Game.Managers.LevelSettingsManager;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using Game.UI.Windows;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CabinetConfirmWindow : MonoBehaviour, IWindow, IInitializable
{
    private CabinetManager _cabinetManager;
    private CanvasGroup _canvasGroup;
    private string _currentItem;
    private string _currentPrice;
    private GamepadIcon _gamepadIcon;
    [SerializeField] private Text _header;
    [SerializeField] protected Text _info;

    private LevelSettingsManager _levelSettings;
    protected LocalizationSystem _localizationSystem;
    [SerializeField] private Button _noButton;
    [SerializeField] private Text _price;
    protected SignalBus _signalBus;
    private WindowManager _windowManager;
    [SerializeField] private Button _yesButton;
    /// <summary>
    /// Key prefix for the info text; it is protected along with Localize so a subclass can change
    /// which key set is read.
    /// </summary>
    protected string _localKitPreffix = "ui.window.cabinet.";

    public void Initialize()
    {
        // Starts inactive; only Show activates the object again.
        gameObject.SetActive(false);
    }

    public void Show(params object[] args)
    {
        // args[0] is the item key and args[1] the price, both kept as strings; passing fewer than
        // two arguments throws.
        _currentItem = args[0].ToString();
        _currentPrice = args[1].ToString();
        _price.text = _currentPrice;
        // Runs after _currentItem is set, because Localize does nothing while it is null.
        Localize();
        _signalBus.Fire(new InputWindowsSignal {IsWindowOpen = true});
        // Completing a running Hide fade fires its callback now, so the deactivation it holds
        // cannot land after this Show activates the window.
        _canvasGroup.DOComplete();
        transform.DOComplete();
        gameObject.SetActive(true);
        _canvasGroup.interactable = true;
        _canvasGroup.blocksRaycasts = true;
        _canvasGroup.DOFade(1, 0.2f);
        _gamepadIcon?.GetGamepadIconImage(_noButton, PlayerActionTypes.Reject);
        _gamepadIcon?.GetGamepadIconImage(_yesButton, PlayerActionTypes.Accept);
        _signalBus?.TryFire(new OpenWindowSignal());
    }

    public void Hide()
    {
        _canvasGroup.DOComplete();
        _canvasGroup.DOFade(0, 0.1f).OnComplete(() =>
        {
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            gameObject.SetActive(false);
        });
    }

    public bool IsShowing()
    {
        // Stays true through Hide's fade-out, since interactable is cleared only when that fade
        // completes.
        return _canvasGroup.interactable;
    }

    protected virtual void Localize()
    {
        if (_currentItem==null) return;
        
        // For item "chair" the header key is "ui.cabinet.item.chair".
        _header.text = _localizationSystem._("ui.cabinet.item." + _currentItem);
        _info.text = _localizationSystem._(_localKitPreffix + "header");
    }

    public void OnInputDown(InputKeyDownSignal signal)
    {
        // A key press is ignored unless some window is open and this object is active.
        if (signal.ActionType == PlayerActionTypes.Reject
            && signal.IsSomeWindowOpen && gameObject.activeSelf)
        {
            _signalBus.Fire(new UIAudioPlaySignal
                {AudioClip = Game.Managers.AudioManager.Handlers.AudioUIHandler.EUIAudioClip.ButtonClick});
            OnNoClick();
        }

        if (signal.ActionType == PlayerActionTypes.Accept && signal.IsSomeWindowOpen && gameObject.activeSelf)
        {
            _signalBus.Fire(new UIAudioPlaySignal
                {AudioClip = Game.Managers.AudioManager.Handlers.AudioUIHandler.EUIAudioClip.ButtonClick});
            OnYesClick();
        }
    }

    [Inject]
    public void Construct(WindowManager windowManager, LocalizationSystem localizationSystem, SignalBus signalBus,
        GamepadIcon gamepadIconProvider, CabinetManager cabinetManager)
    {
        _localizationSystem = localizationSystem;
        _signalBus = signalBus;
        _windowManager = windowManager;
        _gamepadIcon = gamepadIconProvider;
        _cabinetManager = cabinetManager;

        // The CanvasGroup exists only from this point, so Show, Hide and IsShowing need injection
        // to have run first.
        _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        _canvasGroup.alpha = 0;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;

        _windowManager.RegisterWindow(this);

        _noButton.onClick.AddListener(OnNoClick);
        _noButton.onClick.AddListener(() =>
        {
            _signalBus.Fire(new UIAudioPlaySignal
                {AudioClip = Game.Managers.AudioManager.Handlers.AudioUIHandler.EUIAudioClip.ButtonClick});
        });
        _yesButton.onClick.AddListener(OnYesClick);
        _yesButton.onClick.AddListener(() =>
        {
            _signalBus.Fire(new UIAudioPlaySignal
                {AudioClip = Game.Managers.AudioManager.Handlers.AudioUIHandler.EUIAudioClip.ButtonClick});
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
        // On a failed purchase the window stays open with the same item and price.
        if (_cabinetManager.TryBuy(_currentItem , _currentPrice))
        {
            _cabinetManager.UnlockItem(_currentItem, _currentPrice);
            _windowManager.Hide(this);
        }
    }

    private void OnDestroy()
    {
        _noButton.onClick.RemoveAllListeners();
        _yesButton.onClick.RemoveAllListeners();
        _signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
    }
}
