/*
 * Shows a list of achievement slots and an unlocked-count progress bar for the active save
 * profile, inside a window that fades in and out. Zenject calls Construct, which stores the
 * managers and registers the window, then runs Initialize to build every slot once. The window
 * also listens for input signals: Reject closes it, and holding Up or Down scrolls the list
 * through a coroutine that runs until _isScrolling is cleared. Show refreshes the progress numbers
 * each time it opens, but the slot list itself is never rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game.Managers.AchievementManager;
using Game.Managers.AchievementManager.Signals;
using Game.Managers.AsyncManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.VersionManager;
using Game.Systems.LocalizationSystem;
using Game.UI.AchievementDisplay;
using Game.UI.Buttons;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.AchievementDisplay
{
    public class UiAchievementsWindow : MonoBehaviour, IWindow
    {
        [SerializeField]
        private Text _buttonText;
        [SerializeField]
        private Button _cancelButton;
        [SerializeField]
        private Text _headerText;
        [SerializeField]
        private Slider _progressSlider;
        [SerializeField]
        private Text _unlockedAchievements;
        private Image _background;
        private CanvasGroup _canvasGroup;
        private Button _closeButton;

        
        private int _goalCount;
        /// <summary>
        /// Filled once by OnAchievementCreated during Initialize, then reparented under
        /// AchievementSlots; later Show calls do not add or remove entries.
        /// </summary>
        private readonly List<UIAchivementDisplaySlot> _achivementDisplaySlots = new List<UIAchivementDisplaySlot>();

        private Game.Managers.GoalManager.GoalManager _goalManager;
        
        public Transform AchievementSlots;

        public ScrollRect ScrollRect;

        private AsyncManager _asyncManager;

        private UIAchivementDisplaySlot.Factory _achievementDisplaySlotFactory;
        private AchievementManager _achievementManager;
        private LocalizationSystem _localizationSystem;
        private ISaveManager _saveManager;
        private SignalBus _signalBus;
        private WindowManager _windowManager;
        /// <summary>
        /// Shared by the key handlers and AchievScrollCourutine: the coroutine loop runs only while
        /// this is true, so clearing it is what ends a scroll.
        /// </summary>
        private bool _isScrolling;
        private GamepadIcon _gamepadIcon;
        private GameManager _gameManager;
        private VersionManagerInstaller.GameVersion _version;

        /// <summary>
        /// Any running fade is completed first so the new fade starts from a settled alpha instead
        /// of fighting a half-done Hide.
        /// </summary>
        public void Show(params object[] args)
        {
            DOTween.Complete(_canvasGroup);
            DOTween.Complete(transform);
            gameObject.SetActive(true);
            _signalBus?.Fire<AchievementsShowSignal>();
            SetProgressBar();
            
            _canvasGroup.interactable = true;
            // blocksRaycasts turns on only after the 0.3 s fade ends, and OnInputDown requires it
            // for Reject, so Reject is ignored while the window is still fading in.
            _canvasGroup.DOFade(1, 0.3f).OnComplete(() =>
            {
                _canvasGroup.blocksRaycasts = true;
            });
        
            _gamepadIcon?.GetGamepadIconImage(_cancelButton, PlayerActionTypes.Reject);
            
            _signalBus.Fire<InputWindowsSignal>(new InputWindowsSignal()
            {
                IsWindowOpen = true
            });
        }

        /// <summary>
        /// The object is disabled, and input is cut off, only when the 0.2 s fade completes; until
        /// then IsShowing still returns true.
        /// </summary>
        public void Hide()
        {
            DOTween.Complete(_canvasGroup);
            _canvasGroup.DOFade(0, 0.2f).OnComplete(() =>
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
                gameObject.SetActive(false);
            });
        }

        public bool IsShowing()
        {
            return _canvasGroup.interactable;
        }

        /// <summary>
        /// Needs _saveManager, _achievementManager and _version already set, which is why Construct
        /// calls it only after all assignments.
        /// </summary>
        private void Initialize()
        {   
            gameObject.SetActive(false);
            Hide();
            OnAchievementCreated();
            SetProgressBar();
            OnLocalize();
        }
        

        private void OnAchievementCreated()
        {

            string storageName = _saveManager.GetActiveStorageReference().DisplayName;
            
            // Reads the profile named by the active storage's DisplayName, so the slots reflect
            // whichever save is active when the window is constructed.
            foreach (var achieve in _achievementManager.GetProfileInfo(storageName).AchievementData)
            {
                // In Release builds, entries whose Event is "chapter_5" get no slot; every other
                // key gets one.
                if (achieve.Value.Event == $"chapter_5" && (_version.BuildType == VersionManagerInstaller.GameBuildType.Release))
                    continue;      
                    CreateAchievement(achieve.Key);
            }
            // Factory-made slots are parented under AchievementSlots and their scale reset to one,
            // so they lay out under the scroll content at normal size.
            foreach (var achivementDisplaySlot in _achivementDisplaySlots)
            {
                achivementDisplaySlot.gameObject.transform.SetParent(AchievementSlots.transform);
                achivementDisplaySlot.gameObject.transform.localScale = Vector3.one;
            }
        }

        private void SetProgressBar()
        {
            string storageName = _saveManager.GetActiveStorageReference().DisplayName;
            var profile = _achievementManager.GetProfileInfo(storageName);
            
            // The denominator is the full AchievementData count of the profile; with 3 unlocked
            // out of 10 entries the text reads "3/10".
            _unlockedAchievements.text = $"{_achievementManager.GetUnlockedAchievementsCount(storageName)}"  + "/" + profile.AchievementData.Count;
            _progressSlider.value = _achievementManager.GetUnlockedAchievementsCount(storageName);
        }

        [Inject]
        void Construct(LocalizationSystem localizationSystem, SignalBus signalBus, 
            UIAchivementDisplaySlot.Factory achievementDisplaySlotFactory, ISaveManager saveManager, AchievementManager achievementManager, 
            WindowManager windowManager, AsyncManager asyncManager, GamepadIcon gamepadIconProvider, GameManager gameManager, VersionManagerInstaller.GameVersion version)
        {
            _version = version;
            // The window starts fully transparent; Show fades it to alpha 1.
            _canvasGroup = gameObject.GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;

            _gamepadIcon = gamepadIconProvider;
            
            _windowManager = windowManager;
            _windowManager.RegisterWindow(this);
            
            _achievementDisplaySlotFactory = achievementDisplaySlotFactory;
            _saveManager = saveManager;
            _signalBus = signalBus;
            _achievementManager = achievementManager;
            _localizationSystem = localizationSystem;
            _asyncManager = asyncManager;
            _gameManager = gameManager;

          
            _cancelButton.onClick.AddListener(OnCancelButton);
            _cancelButton?.onClick.AddListener(() => _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal()
            {
                AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
            }));
            
            _signalBus.Subscribe<LocalizationChangedSignal>(OnLocalize); 
            // Runs before the input subscriptions, so key signals reach the window only after its
            // slots and texts exist.
            Initialize();
            
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
            _signalBus.Subscribe<InputKeyUpSignal>(OnInputUp);
        }


        public void OnInputDown(InputKeyDownSignal signal)
        {
            // Reject acts only while the window is active and its fade-in has finished; it plays
            // the click sound and closes the window the same way the cancel button does.
            if (signal.ActionType == PlayerActionTypes.Reject && signal.IsSomeWindowOpen && gameObject.activeSelf && _canvasGroup.blocksRaycasts)
            {
                _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal()
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
                OnCancelButton();
            }

            // Up passes +0.01 and Down passes -0.01; vertical normalizedPosition runs from 0 at
            // the bottom to 1 at the top, so a positive step scrolls toward the top.
            if (signal.ActionType == PlayerActionTypes.Up && signal.IsSomeWindowOpen && gameObject.activeSelf)
            {
                _isScrolling = true;
                _asyncManager.StartCoroutine(AchievScrollCourutine(0.01f));
            }

            if (signal.ActionType == PlayerActionTypes.Down && signal.IsSomeWindowOpen && gameObject.activeSelf)
            {
                _isScrolling = true;
                _asyncManager.StartCoroutine(AchievScrollCourutine(-0.01f));
            }
        }

        /// <summary>
        /// Releasing Up or Down clears _isScrolling, which makes the running scroll loop exit on
        /// its next pass.
        /// </summary>
        public void OnInputUp(InputKeyUpSignal signal)
        {
            if ((signal.ActionType == PlayerActionTypes.Up)  && signal.IsSomeWindowOpen && gameObject.activeSelf)
            {
                _isScrolling = false;
                _asyncManager.StopCoroutine(AchievScrollCourutine(-0.01f));
            }

            if ((signal.ActionType == PlayerActionTypes.Down)  && signal.IsSomeWindowOpen && gameObject.activeSelf)
            {
                _isScrolling = false;
                _asyncManager.StopCoroutine(AchievScrollCourutine(0.01f));
            }
        }

        /// <summary>
        /// Each pass moves the view by scrollSpeed and then waits at least 0.01 s, or at least one
        /// frame. A full sweep from 1 to 0 therefore takes about 100 passes.
        /// </summary>
        private IEnumerator AchievScrollCourutine(float scrollSpeed)
        {
            while (_isScrolling)
            {
                ScrollRect.normalizedPosition += new Vector2(0, scrollSpeed);
                
                yield return new WaitForSeconds(0.01f);
            }

        }
        private void CreateAchievement(string achieve)
        {
            _achivementDisplaySlots.Add(_achievementDisplaySlotFactory.Create(achieve));
        }

        /// <summary>
        /// Closes through the window manager rather than calling Hide directly. It also clears
        /// _isScrolling so a held scroll key does not keep moving the list after close.
        /// </summary>
        public void OnCancelButton()
        {
            _windowManager.Hide<UiAchievementsWindow>();
            _isScrolling = false;
            _asyncManager.StopCoroutine(AchievScrollCourutine(0.01f));
        }

        /// <summary>
        /// Removes the three handlers added in Construct so the signal bus keeps no references to a
        /// destroyed window.
        /// </summary>
        private void OnDestroy()
        {
            _signalBus.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
            _signalBus.Unsubscribe<InputKeyUpSignal>(OnInputUp);
        }

        private void OnLocalize()
        {
            _buttonText.text = _localizationSystem._("ui.window.achievements.close");
            _headerText.text = _localizationSystem._("ui.window.achievements.header");
        }
    }
}
