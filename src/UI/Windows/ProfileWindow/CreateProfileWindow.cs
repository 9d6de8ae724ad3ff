/*
 * A window where the player types a name and creates a new save profile. Construct adds a hidden
 * CanvasGroup, wires the buttons and gamepad input, and registers the window with WindowManager.
 * Initialize then hides the window and sets its texts. Show needs a CreateProfileWindowParams as
 * its first argument. A valid, unused name creates and activates a storage, can remove the default
 * "Player" profile, saves, and refreshes ProfileWindow. It then opens DifficultySwitchWindow and
 * hides both this window and ProfileWindow.
 */
using System.Linq;
using System.Text.RegularExpressions;
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using Game.UI.MainMenu;
using Game.UI.Windows.DifficultySwitchWindow;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ProfileWindow
{
    public class CreateProfileWindow : MonoBehaviour, IWindow, IInitializable
    {
        [SerializeField] private Button _cancelButton;
        private CanvasGroup _canvasGroup;
        [SerializeField] private Button _createProfileButton;
        [SerializeField] private InputField _inputField;

        [SerializeField] private Text _headerText;
        [SerializeField] private Text _placeholder;
        private ProfileWindow _profileWindow;
        private ISaveManager _saveManager;
        private SignalBus _signalBus;
        private WindowManager _windowManager;
        private LocalizationSystem _localizationSystem;
        private CreateProfileWindowParams _params;
        private GamepadIcon _gamepadIcon;
        /// <summary>
        /// Copied from the params so the gamepad Reject key cannot close the window while its
        /// cancel button is hidden.
        /// </summary>
        private bool _isHiddenClose;
        

        public void Initialize()
        {
            Hide();

            Localization();
        }

        public void Hide()
        {
            // Running tweens are completed first so the fade starts from their end state; the
            // object stays active until the 0.4 s fade finishes, and the cancel button is
            // re-enabled for the next Show.
            _canvasGroup.DOComplete(false);
            _canvasGroup.DOFade(0, 0.4f).OnComplete(() =>
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
                gameObject.SetActive(false);
                _cancelButton.gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// Show sets interactable at once, but Hide clears it only after the fade, so a window that
        /// is fading out still counts as showing.
        /// </summary>
        public bool IsShowing() => _canvasGroup.interactable;

        public void Show(params object[] args)
        {
            _canvasGroup.DOFade(1, 0.2f);
            // args[0] must be a CreateProfileWindowParams: an empty args array throws
            // IndexOutOfRangeException and any other type throws InvalidCastException.
            _params = (CreateProfileWindowParams) args[0];
            _cancelButton.gameObject.SetActive(!_params.IsHiddenClose);
            _isHiddenClose = _params.IsHiddenClose;
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            // This stops the fade started above without completing it, so the fade started below
            // is the one that plays.
            _canvasGroup.DOKill(false);
            transform.DOComplete(false);
            EventSystem.current.SetSelectedGameObject(_inputField.gameObject);
            _gamepadIcon?.GetGamepadIconImage(_createProfileButton, PlayerActionTypes.Square);
            _gamepadIcon?.GetGamepadIconImage(_cancelButton, PlayerActionTypes.Reject);
            _canvasGroup.DOFade(1, 0.2f);
            _signalBus.Fire(new InputWindowsSignal {IsWindowOpen = true});
            EventSystem.current.SetSelectedGameObject(_inputField.gameObject);
        }
        
        [Inject]
        public void Construct(WindowManager windowManager, ISaveManager saveManager, ProfileWindow profileWindow,
            LocalizationSystem localizationSystem, SignalBus signalBus, GamepadIcon gamepadIcon)
        {
            // The CanvasGroup is added here, not in the prefab, and starts transparent and
            // non-interactive so the window cannot be clicked before its first Show.
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            _gamepadIcon = gamepadIcon;
            _windowManager = windowManager;
            _saveManager = saveManager;
            _profileWindow = profileWindow;
            _signalBus = signalBus;
            _cancelButton.onClick.AddListener(OnCancelClick);
            _createProfileButton.onClick.AddListener(CreateProfileClick);
            // Each click-sound listener is added after its action listener, so the sound signal
            // fires after OnCancelClick or CreateProfileClick runs.
            _cancelButton.onClick.AddListener(() => { _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}); });
            _createProfileButton.onClick.AddListener(() => { _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}); });
            _windowManager.RegisterWindow(this);
            _inputField.onValueChanged.AddListener(OnValueChanged);
            _localizationSystem = localizationSystem;
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
        }

        public void OnInputDown(InputKeyDownSignal signal)
        {

            // Reject works as cancel only while some window is open and this object is active, and
            // it does nothing when the params hid the close button.
            if (signal.ActionType == PlayerActionTypes.Reject && signal.IsSomeWindowOpen && gameObject.activeSelf)
            {
                if (_isHiddenClose == false)
                {
                    _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal
                    {
                        AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                    });
                    OnCancelClick();
                }

            }

            // Square submits the typed name the same way the create button does.
            if (signal.ActionType == PlayerActionTypes.Square && signal.IsSomeWindowOpen && gameObject.activeSelf)
            {
                _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
                CreateProfileClick();
            }
        }

        private void OnValueChanged(string value)
        {
            // Removes every character that is not a word character or a dot; for example "Al ex!"
            // becomes "Alex". Writing the cleaned text back raises this handler again, but the
            // second pass changes nothing, so the inequality check ends the loop.
            value = Regex.Replace(value, @"[^\w\._\d]", "");

            if (_inputField.text != value)
            {
                _inputField.text = value;
            }
        }

        /// <summary>
        /// Returns true when no existing storage has this exact, case-sensitive display name, so
        /// true means the name is free.
        /// </summary>
        private bool CheckDoubleProfile(string profileName) =>
            _saveManager.GetAvailableStorageReferences().ToList().Find(e => e.DisplayName == profileName) == null;

        /// <summary>
        /// True for a non-empty name that has at least one non-space character; "   " gives false.
        /// </summary>
        public bool IsValid(string profile) => !string.IsNullOrEmpty(profile) && profile.Replace(" ", "").Length > 0;

        private void OnCancelClick() => _windowManager.Hide(this);

        private void CreateProfileClick()
        {
            // An empty or duplicate name is rejected with only a log message; the window stays
            // open and nothing is created.
            if (IsValid(_inputField.text) == false || CheckDoubleProfile(_inputField.text) == false)
            {
                Debug.Log("Message to error");
                return;
            }

            var name = _inputField.text;
            // The storage file name is the display name plus ".dat"; for example "Alex" gives
            // "Alex.dat".
            var file = $"{name}.dat";
            _saveManager.CreateStorage(name, file);
            // The new storage is made active before "Player" is removed, so the profile being
            // deleted is not the active one.
            _saveManager.SetActiveStorageToName(name);

            if (_params.IsDeleteDefaultProfile)
            {
                _saveManager.RemoveStorageToDisplayName("Player");
            }

            _saveManager.Save();

            _params.Success?.Invoke();
            _signalBus.Fire(new UpdateProfileBackSignal());

            // The profile list is rebuilt so the new entry appears and is highlighted as the
            // active profile.
            _profileWindow.LoadProfilesList();
            _profileWindow.SelectedActiveProfile();

            // The field is cleared so the next Show starts empty.
            _inputField.text = "";

            _windowManager.Show<DifficultySwitchWindow.DifficultySwitchWindow>(new DifficultySwitchWindowParams
            {
                IsHiddenClose = true
            });

            _windowManager.Hide(this);
            _windowManager.Hide(_profileWindow);
            // Copies the chapter that ProfileWindow read in its Show into the newly active
            // storage.
            _saveManager.GetActiveStorage().SetCurrentChapter(_profileWindow._activeChapter);
        }

        private void Localization()
        {
            // Texts are set once at Initialize; this window does not listen for localization
            // changes.
            _headerText.text = _localizationSystem._("ui.mainmenu.create_profile");
            _placeholder.text = _localizationSystem._("ui.mainmenu.enter_name");
        }
    }
}
