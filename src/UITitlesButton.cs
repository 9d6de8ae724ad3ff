/*
 * Button that switches the game to the Title state and plays a UI click sound through the signal
 * bus. Construct, run at injection, takes the Button from this object, labels it from the
 * "ui.button.titles" key and adds both click listeners.
 */
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class UITitlesButton : MonoBehaviour
{
    private GameManager _gameManager;
    private LocalizationSystem _localizationSystem;
    private Game.Managers.LevelCompletedManager.LevelCompletedManager _levelCompletedManager;
    [SerializeField] private Button _titleButton;
    [SerializeField] private Text _titlesText;

    private SignalBus _signalBus;

    [Inject]
    public void Construct(GameManager gameManager, LocalizationSystem localizationSystem,
        ISaveManager saveManager, SignalBus signalBus, GamepadIcon gamepadIconProvider)
    {
        _localizationSystem = localizationSystem;
        _gameManager = gameManager;
        _signalBus = signalBus;

        // Replaces any serialized reference with the Button on this same object, which must exist.
        _titleButton = GetComponent<Button>();
        // The label is set once here, from the language that is current at injection.
        _titlesText.text = _localizationSystem._("ui.button.titles");
        _titleButton.onClick.AddListener(OnClickTitleButton);

        _signalBus.Subscribe<LocalizationChangedSignal>(OnLocalizationChanged);
        // UnityEvent listeners run in the order they were added, so the state change happens
        // before the sound signal fires.
        _titleButton.onClick.AddListener(
            () => _signalBus.Fire(new UIAudioPlaySignal
                {AudioClip = Game.Managers.AudioManager.Handlers.AudioUIHandler.EUIAudioClip.ButtonClick}));
    }

    private void OnLocalizationChanged()
    {
    }

    private void OnClickTitleButton()
    {
        _gameManager.ChangeState(GameState.Title);
    }
}
