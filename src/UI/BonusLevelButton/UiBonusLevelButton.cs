/*
 * Drives one bonus-level button on the level map. The button draws a sprite from the puzzle state
 * and the star count on its level, highlights itself when it holds the current level, and selects
 * or starts that level on a click or an Accept key press. Construct does all the setup: it wires
 * the click and sound listeners, reads the chapter, subscribes to signals, starts loading icons
 * and sets the label. Selecting a level fires LevelSettingsUpdatedSignal, which every subscribed
 * button handles to redraw, so a first click selects a level and a second click loads it.
 */
namespace Game.UI.BonusLevelButton
{
    using System;
    using System.Collections.Generic;
    using Game.Managers.AudioManager.Handlers;
    using Game.Managers.AudioManager.Signals;
    using Game.UI.Buttons.Signals;
    using Game.Managers.GameManager;
    using Game.Helpers.DevModeManager;
    using Game.Managers.InputManager;
    using Game.Managers.LevelCompletedManager;
    using Game.Managers.LevelSettingsManager;
    using Game.Managers.LevelSettingsManager.Signals;
    using Game.Systems.LocalizationSystem;
    using Game.Managers.PuzzleManager;
    using Game.Managers.SaveManager.Interfaces;
    using Game.UI.LevelButton;
    using Game.UI.MainMenu;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;
    using Object = UnityEngine.Object;
    using Game.UI.Interfaces;
    
    public class UiBonusLevelButton : MonoBehaviour, IInitializable, IMapButton
    {
        #region Inspector

        public Button           Button;
        public Image            Current;
        public Image            Enable;
        public Image            Hero;
        public int              Level;
        public Text             Number;
    
        /// <summary>
        /// Maps each StandType to its icon; LoadImage fills it asynchronously, so an entry stays
        /// null until its icon arrives.
        /// </summary>
        private readonly Dictionary<StandType, Sprite> _dictionary = new Dictionary<StandType, Sprite>();

        #endregion


        #region Construct

        private int                      _chapter;
        private DevModeManager           _devModeManager;
        private GameManager              _gameManager;
        /// <summary>
        /// Computed once in Construct from the current chapter's puzzle state; IsActive returns
        /// this stored value, which is not recomputed later.
        /// </summary>
        private bool                     _isActive;
        private LevelCompletedManager    _levelCompletedManager;
        private LocalizationSystem       _localizationSystem;
        private string                   _profileName;
        private PuzzleManager            _puzzleManager;
        private RectTransform            _rectTransform;
        private ISaveManager             _saveManager;
        private SignalBus                _signalBus;
        private UIScrollContent _uiScrollContent;
        private IUIIconLocator                 _uiIconLocator;


        [Inject]
        public void Construct(SignalBus                   signalBus,
                              ISaveManager                saveManager,
                              GameManager                 gameManager,
                              LevelCompletedManager       levelCompletedManager,
                              UIScrollContent    uiScrollContent,
                              DevModeManager              devModeManager,
                              IUIIconLocator                    uiIconLocator,
                              PuzzleManager               puzzleManager,
                              LocalizationSystem          localizationSystem)
        {
            _devModeManager             = devModeManager;
            _localizationSystem             = localizationSystem;
            _gameManager                = gameManager;
            _levelCompletedManager      = levelCompletedManager;
            _saveManager                = saveManager;
            _signalBus                  = signalBus;
            _uiScrollContent   = uiScrollContent;
            _uiIconLocator                    = uiIconLocator;
            _puzzleManager              = puzzleManager;

            Button.onClick.AddListener(OnButtonClick);
            // The second listener plays the click sound on every click, even one that changes
            // nothing. Keyboard Accept calls OnButtonClick directly and plays no sound.
            Button.onClick.AddListener(() =>
                                       {
                                           _signalBus.Fire(new UIAudioPlaySignal
                                           {
                                               AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                                           });
                                       });

            // The chapter is read once here and written back to storage when this button starts
            // its level.
            _chapter     = _saveManager.GetActiveStorage().GetCurrentChapter();
            _rectTransform = GetComponent<RectTransform>();

            _signalBus.Subscribe<LevelSettingsUpdatedSignal>(OnLevelSettingsUpdated);
            _signalBus.Subscribe<LocalizationChangedSignal>(OnLocalize);
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);

            LoadImage();
            OnLocalize();

            // Both SetImage and the click handler read the profile name for puzzle and star
            // lookups.
            _profileName = _saveManager.GetActiveStorageReference().DisplayName;
            _isActive    = _puzzleManager.IsPuzzleCompleted(_profileName, _chapter);
        }

        #endregion


        public void Initialize()
        {
        }

        public bool IsActive()
        {
            return _isActive;
        }

        #region Signals

        private void OnInputDown(InputKeyDownSignal signal)
        {
            // Accept acts only on the button whose level is the saved current level, and only
            // while no window is open, so one key press starts a single level.
            if (signal.ActionType == PlayerActionTypes.Accept               &&
                Level                     == _saveManager.GetActiveStorage().GetCurrentLevel() &&
                signal.IsSomeWindowOpen == false)
            {
                OnButtonClick();
            }
        }
        #endregion

        #region Event methods
        public void OnButtonClick()
        {
            // A click on the level that is already current starts it. It disables the play button
            // and stores the chapter and the Current level type before switching to loading.
            if (_saveManager.GetActiveStorage().GetCurrentLevel() == Level)
            {
                _signalBus.Fire(new EnablePlayButtonSignal {Flag = false});
                _saveManager.GetActiveStorage().SetCurrentChapter(_chapter);
                _saveManager.GetActiveStorage().SetTypeLevel(ELevelType.Current);
                _gameManager.ChangeState(GameState.LevelLoading);
            }
            else
            {
                // Selecting a different level requires the chapter's puzzle to be completed,
                // unless dev mode is on; otherwise the click does nothing.
                if (!_puzzleManager.IsPuzzleCompleted(_profileName, _chapter) && !_devModeManager.DevModeFlag) return;

                _saveManager.GetActiveStorage().SetCurrentLevel(Level);
                // Every button, this one included, redraws from this signal, which moves the
                // highlight to the new level.
                _signalBus.Fire(new LevelSettingsUpdatedSignal {Level = Level});
            }
        }

        public void OnLocalize()
        {
            // The label comes from a fixed localization lookup rather than from Level, so all
            // bonus buttons show the same text.
            Number.text = _localizationSystem._("ui.mainmenu.bonuslevel");
        }

        #endregion

        public void OnLevelSettingsUpdated(LevelSettingsUpdatedSignal signal)
        {
            int buttonLevel = signal.Level;
            // The sprite is refreshed on every update, whether or not this button is the selected
            // one.
            SetImage();

            // The selected button shows Current and Hero and hides Enable, and every other button
            // does the reverse. A signal with Level 12 highlights only the button whose Level is
            // 12.
            Current.gameObject.SetActive(buttonLevel == Level);
            Enable.gameObject.SetActive(buttonLevel != Level);
            Hero.gameObject.SetActive(buttonLevel == Level);

            if (buttonLevel == Level)
                _uiScrollContent.SetAlignment(-_rectTransform.anchoredPosition);
        }

        private void OnDestroy()
        {
            _signalBus.Unsubscribe<LevelSettingsUpdatedSignal>(OnLevelSettingsUpdated);
            _signalBus.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
            // Removes both click listeners, including the sound lambda, which has no stored
            // reference for separate removal.
            Button.onClick.RemoveAllListeners();
        }

        #region utils
        
        private void LoadImage()
        {
            foreach (StandType type in Enum.GetValues(typeof(StandType)))
            {
                // The null entry is added first so that SetImage's indexer finds every key before
                // the async callback fills it.
                _dictionary.Add(type, null);
                
                _uiIconLocator.GetIconToStringAsync(type.ToString(), (item) =>
                {
                    // Each loop iteration captures its own type, so each callback writes only its
                    // own key.
                    _dictionary[type] = item;
                });
            }
        }
        
        private void SetImage()
        {
            // Sprite choice: an incomplete puzzle shows Question. A completed puzzle shows
            // BonusStand, unless the level is completed with 1 to 3 stars, which select BonusStar1
            // to BonusStar3. A completed level with 2 stars shows BonusStar2.
            if (_puzzleManager.IsPuzzleCompleted(_profileName, _chapter))
            {
                Enable.sprite = _dictionary[StandType.BonusStand];

                if (_levelCompletedManager.CheckCompliteLevel(_profileName, Level))
                {
                    // A star count outside 1 to 3, or null from the conditional access, falls
                    // through to BonusStand.
                    switch (_levelCompletedManager?.IsLevelGetStar(_profileName, Level))
                    {
                        case 1:
                            Enable.sprite = _dictionary[StandType.BonusStar1];
                            break;
                        case 2:
                            Enable.sprite = _dictionary[StandType.BonusStar2];
                            break;
                        case 3:
                            Enable.sprite = _dictionary[StandType.BonusStar3];
                            break;
                        default:
                            Enable.sprite = _dictionary[StandType.BonusStand];
                            break;
                    }
                }
                else
                {
                    Enable.sprite = _dictionary[StandType.BonusStand];
                }
            }
            else
            {
                Enable.sprite = _dictionary[StandType.Question];
            }
        }

        #endregion
    }
}
