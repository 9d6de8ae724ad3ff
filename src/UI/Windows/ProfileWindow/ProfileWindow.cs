/*
 * A window that lists the save profiles and lets the player switch, create or delete them. Entries
 * are destroyed and rebuilt from the save manager's storages on Show and after each change.
 * ActiveSelectedProfile tracks the highlighted entry, which can differ from the active storage
 * until Change is pressed. Creation is handed to CreateProfileWindow, which calls back
 * LoadProfilesList and SelectedActiveProfile. The chapter read in Show is written into whichever
 * storage is active after a switch or delete.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using Game.UI.MainMenu;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using Random = System.Random;

namespace Game.UI.Windows.ProfileWindow
{
    public class ProfileWindow : MonoBehaviour, IWindow, IInitializable
    {

        [SerializeField] private Text _headerText;
        [SerializeField] private Button _cancelButton;
        private CanvasGroup _canvasGroup;
        [SerializeField] private Button _changeProfileButton;
        [SerializeField] private Button _createProfileButton;
        [SerializeField] private Button _deleteProfileButton;
        /// <summary>
        /// Read from the active storage in Show and written back by UpdateProfileUi and
        /// CreateProfileWindow, so the current chapter carries over to the new active profile.
        /// </summary>
        public int _activeChapter;

        private Profile.Factory _proFactory;
        
        
        private ISaveManager _saveManager;
        private SignalBus _signalBus;
        private WindowManager _windowManager;
        private GamepadIcon _gamepadIcon;
        
        /// <summary>
        /// Name of the highlighted entry; Change and Delete act on it.
        /// </summary>
        private string ActiveSelectedProfile { get; set; }
        private readonly List<Profile> _profilesList = new List<Profile>();
        private LocalizationSystem _localizationSystem;
        
        public void Initialize()
        {
            // Deactivates the window at once; the fade inside Hide only sets the final state
            // later.
            gameObject.SetActive(false);

            Hide();
            // Needs an entry that matches the active storage's display name, otherwise
            // SelectedActiveProfile throws.
            LoadProfilesList();
            SelectedActiveProfile();

            Localization();
        }

        public void Hide()
        {
            _canvasGroup.DOComplete(false);
            _canvasGroup.DOFade(0, 0.1f).OnComplete(() =>
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
                gameObject.SetActive(false);
            });
        }

        public void Show(params object[] args)
        {
            // The window-open signal is fired before anything is shown.
            _signalBus.Fire(new InputWindowsSignal {IsWindowOpen = true});
            _canvasGroup.DOComplete(false);
            transform.DOComplete(false);
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            _canvasGroup.DOFade(1, 0.2f);
            // The list is rebuilt on every Show, so profiles added or removed elsewhere appear.
            LoadProfilesList();
            SelectedActiveProfile();
            LockCreateProfileButton();
            LockDisableButton();
            // The chapter is captured from the storage that is active before any switch.
            _activeChapter = _saveManager.GetActiveStorage().GetCurrentChapter();
            _gamepadIcon?.GetGamepadIconImage(_cancelButton, PlayerActionTypes.Reject);
            EventSystem.current.SetSelectedGameObject(_changeProfileButton.gameObject);

        }

        public bool IsShowing() => _canvasGroup.interactable;

        [Inject]
        public void Construct(WindowManager windowManager, GameManager gameManager, ISaveManager saveManager,
            SignalBus signalBus, LocalizationSystem localizationSystem, Profile.Factory proFactory, GamepadIcon gamepadIconProvider)
        {
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _cancelButton.onClick.AddListener(OnCancelClick);
            _createProfileButton.onClick.AddListener(CreateProfileClick);
            _deleteProfileButton.onClick.AddListener(DeleteProfileClick);
            _changeProfileButton.onClick.AddListener(ChangeProfileClick);
            _gamepadIcon = gamepadIconProvider;
            _windowManager = windowManager;
            _windowManager.RegisterWindow(this);
            _saveManager = saveManager;
            _proFactory = proFactory;
            _signalBus = signalBus;
            _localizationSystem = localizationSystem;
            
            _cancelButton.onClick.AddListener(() =>
            {
                _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            _createProfileButton.onClick.AddListener(() =>
            {
                _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            _deleteProfileButton.onClick.AddListener(() =>
            {
                _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            _changeProfileButton.onClick.AddListener(() =>
            {
                _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
        }

        public void OnInputDown(InputKeyDownSignal signal)
        {
            // If gamepad navigation has lost its selection while the window is active, focus
            // returns to the change button so navigation can continue.
            if(EventSystem.current.currentSelectedGameObject == null &&gameObject.activeSelf)
            {
                EventSystem.current.SetSelectedGameObject(_changeProfileButton.gameObject);
            }
            
            if (signal.ActionType == PlayerActionTypes.Reject && signal.IsSomeWindowOpen && gameObject.activeSelf)
            {
                _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
                OnCancelClick();
            }
            
            // Start only plays the click sound and triggers no action.
            if (signal.ActionType == PlayerActionTypes.Start && signal.IsSomeWindowOpen && gameObject.activeSelf)
            {
                _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            }
        }

        public void LoadProfilesList()
        {
            ClearProfilesList();

            foreach (var profil in _saveManager.GetAvailableStorageReferences())
            {
                // Each storage gets a new entry built in its own subcontainer;
                // UpdateAllChaptersSignal fires once per storage, so three profiles give three
                // signals.
                _profilesList.Add(_proFactory.Create(profil.DisplayName));
                _signalBus.Fire(new UpdateAllChaptersSignal());
            }
        }

        /// <summary>
        /// Opens the create window with the cancel button shown and the default profile kept.
        /// </summary>
        private void CreateProfileClick() => _windowManager.Show<CreateProfileWindow>(new CreateProfileWindowParams {IsDeleteDefaultProfile = false, IsHiddenClose = false});

        private void OnCancelClick()
        {
            // Entries are destroyed on cancel and rebuilt by the next Show.
            ClearProfilesList();
            _windowManager.Hide(this);
        }

        private void ClearProfilesList()
        {
            for (int i = 0; i <= _profilesList.Count - 1; i++)

            {
                // Destroy takes effect at the end of the frame; the list is cleared right after so
                // it holds no references to destroyed entries.
                Destroy(_profilesList[i].gameObject);
            }

            _profilesList.Clear();
        }
        
        private void DeleteProfileClick()
        {
            // At least one profile must remain, so with a single profile delete does nothing.
            if (_profilesList.Count <= 1)
            {
                return;
            }

            // Throws ArgumentNullException if no entry has the highlighted name.
            var profile = _profilesList.Find(e => e.PrefabName == ActiveSelectedProfile)
                          ?? throw new ArgumentNullException("_profilesList.Find(e => e.PrefabName == ActiveSelectedProfile)");

            Destroy(profile.gameObject);

            // The storage is removed by display name; the list is then rebuilt from the remaining
            // storages, and the highlight moves back to the active one.
            _saveManager.RemoveStorageToDisplayName(ActiveSelectedProfile);
            _profilesList.Remove(profile);
            LockCreateProfileButton();
            LoadProfilesList();
            SelectedActiveProfile();
            LockDisableButton();
            // Writes the saved chapter into whichever storage is active after the removal.
            UpdateProfileUi();
            EventSystem.current.SetSelectedGameObject(_createProfileButton.gameObject);
        }

        private void ChangeProfileClick()
        {
            // The highlighted profile becomes active; the list is refreshed, update signals fire,
            // and the window closes.
            _saveManager.SetActiveStorageToName(ActiveSelectedProfile);
            LoadProfilesList();
            SelectedActiveProfile();
            UpdateProfileUi();
            OnCancelClick();
        }

        private void UpdateProfileUi()
        {
            _signalBus.Fire(new UpdateProfileBackSignal());
            _signalBus.Fire(new GameDifficultyChangedSignal());
            // For example, if chapter 3 was read in Show and the player switches to profile B, B's
            // current chapter is set to 3.
            _saveManager.GetActiveStorage().SetCurrentChapter(_activeChapter);
        }

        public void SelectedActiveProfile()
        {
            DeselectAllProfile();
            // Throws ArgumentNullException if the list has no entry with the active storage's
            // display name.
            var activeProfileName = _saveManager.GetActiveStorageReference().DisplayName;
            var selectProfile = _profilesList.Find(e => e.PrefabName == activeProfileName)
                                ?? throw new ArgumentNullException("_profilesList.Find(e => e.PrefabName == activeProfileName)");
            SelectedProfile(selectProfile);
            // Resets the highlight to the active profile, which discards any earlier click that
            // was not confirmed.
            ActiveSelectedProfile = activeProfileName;
        }

        private void DeselectAllProfile()
        {
            _profilesList.ForEach(x => x.Unselect());
        }

        private void SelectedProfile(Profile profile)
        {
            profile.Select();
        }
        
        public void OnSelectedProfile(Profile profile)
        {
            DeselectAllProfile();
            // The clicked entry is found again by name, so it must still be in the current list.
            var selectProfile = _profilesList.Find(e => e.PrefabName == profile.PrefabName)
                                ?? throw new ArgumentNullException(nameof(profile));
            SelectedProfile(selectProfile);
            ActiveSelectedProfile = selectProfile.PrefabName;
            
        }
        
        public void LockCreateProfileButton()
        {
            // At most five profiles: with five, the create button is disabled.
            _createProfileButton.interactable = _profilesList.Count < 5;
        }
        
        public void LockDisableButton()
        {
            // Delete is disabled when only one profile exists, matching the guard in
            // DeleteProfileClick.
            _deleteProfileButton.interactable = _profilesList.Count > 1;
        }

        private void Localization()
        {
            _headerText.text = _localizationSystem._("ui.mainmenu.profiles");
            // Each button label is the first Text among its children, inactive ones included.
            _changeProfileButton.GetComponentInChildren<Text>(true).text = _localizationSystem._("ui.mainmenu.change_profile");
            _createProfileButton.GetComponentInChildren<Text>(true).text = _localizationSystem._("ui.mainmenu.create_profile");
            _deleteProfileButton.GetComponentInChildren<Text>(true).text = _localizationSystem._("ui.mainmenu.delete_profile");
        }
    }
}
