/*
 * A map stand for one level index. Construct wires click, Accept-key and
 * LevelSettingsUpdatedSignal handlers and starts loading the stand sprites. It also paints the
 * stand against the saved current level, builds the chapter.level label and decides whether the
 * level is unlocked. Clicking the selected level starts loading it; clicking another unlocked
 * level makes it current and broadcasts LevelSettingsUpdatedSignal, on which every button repaints
 * its sprites and highlight and the selected one scrolls the map to itself. Unlocking compares the
 * count of completed main levels, bonus levels excluded, with the level index, or is bypassed in
 * dev mode.
 */
using System;
using System.Collections.Generic;
using Game.Helpers.DevModeManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.PuzzleManager;
using Game.Managers.SaveManager.Interfaces;
using Game.UI.Buttons.Signals;
using Game.UI.Interfaces;
using Game.UI.MainMenu;
using Game.UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.LevelButton
{
  public class UILevelButton : MonoBehaviour, IInitializable, IMapButton
  {
    /// <summary>
    /// Stand sprites by StandType; entries start null and fill in as each async icon load
    /// completes, so early repaints can assign a null sprite.
    /// </summary>
    private readonly Dictionary<StandType, Sprite> _dictionary = new Dictionary<StandType, Sprite>();
    private          int                   _chapter;
    private          DevModeManager        _devModeManager;
    private          GameManager           _gameManager;
    private          bool                  _isActive;
    private          LevelCompletedManager _levelCompletedManager;
    private          string                _profileName;
    private          PuzzleManager         _puzzleManager;
    private          RectTransform         _rectTransform;
    private          ISaveManager          _saveManager;
    private          SignalBus             _signalBus;
    private          WindowManager         _windowManager;
    private          IUIIconLocator        _uiIconLocator;
    private          UIScrollContent       _uiScrollContent;
    public           Button                Button;
    public           Image                 Current;
    public           Image                 Enable;
    public           Image                 Hero;
    /// <summary>
    /// Zero-based level index this stand represents, compared with the saved current level and with
    /// completed counts.
    /// </summary>
    public           int                   Level;
    public           Text                  Number;
    private          int                   _completedBonusLevelsCount;

    public void Initialize()
    {
      // Re-announces the saved current level when it is still unlocked, so every listener repaints
      // from the saved state.
      if (Level == _saveManager.GetActiveStorage().GetCurrentLevel())
      {
        if (_levelCompletedManager.GetLevelCompletedCount(_saveManager.GetActiveStorageReference().DisplayName) -
            _completedBonusLevelsCount >= Level ||
            _devModeManager.DevModeFlag)
        {
          _saveManager.GetActiveStorage().SetCurrentLevel(Level);
          _signalBus.Fire(new LevelSettingsUpdatedSignal { Level = Level });
        }
      }
    }

    public void OnButtonClick()
    {
      // Levels 0 through the main completed count are selectable: with 5 main completions, levels
      // 0 to 5 pass, level 5 being the next to play.
      int completedLevelsCount = _levelCompletedManager.GetLevelCompletedCount(_saveManager.GetActiveStorageReference().DisplayName) -
                                 _completedBonusLevelsCount;
      // A second click on the already selected level starts it, without re-checking the unlock
      // rule.
      if (_saveManager.GetActiveStorage().GetCurrentLevel() == Level)
      {
        StartLevel();
        return;
      }

      if (completedLevelsCount >= Level || _devModeManager.DevModeFlag)
      {
        _saveManager.GetActiveStorage().SetCurrentLevel(Level);
        _signalBus.Fire(new LevelSettingsUpdatedSignal { Level = Level });
      }
    }

    private void StartLevel()
    {
      _saveManager.GetActiveStorage().SetTypeLevel(ELevelType.Current);
      // The play button is disabled before the state switches to level loading.
      _signalBus.Fire(new EnablePlayButtonSignal { Flag = false });
      _gameManager.ChangeState(GameState.LevelLoading);
    }

    public bool IsActive()
    {
      return _isActive;
    }

    [Inject]
    public void Construct(SignalBus signalBus, ISaveManager saveManager, GameManager gameManager, 
                          LevelCompletedManager levelCompletedManager,
                          UIScrollContent uiScrollContent, DevModeManager devModeManager, 
                          IUIIconLocator uiIconLocator, PuzzleManager puzzleManager, WindowManager windowManager)
    {
      _windowManager           = windowManager;
      _devModeManager          = devModeManager;
      _gameManager             = gameManager;
      _levelCompletedManager   = levelCompletedManager;
      _saveManager             = saveManager;
      _signalBus               = signalBus;
      _uiScrollContent         = uiScrollContent;
      _uiIconLocator           = uiIconLocator;
      _puzzleManager           = puzzleManager;
      Button.onClick.AddListener(OnButtonClick);
      Button.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }); });
      _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
      // The chapter is read once here; the label below uses it.
      _chapter = _saveManager.GetActiveStorage().GetCurrentChapter();
      _rectTransform = GetComponent<RectTransform>();
      _signalBus.Subscribe<LevelSettingsUpdatedSignal>(OnLevelSettingsUpdated);
      LoadImage();
      // Paints immediately against the saved current level rather than waiting for the next
      // signal.
      OnLevelSettingsUpdated(new LevelSettingsUpdatedSignal { Level = _saveManager.GetActiveStorage().GetCurrentLevel() });
      // Past the bonus range the label drops all bonus levels. With ChapterLength 10, chapter 1
      // and Level 12 in the main range, 12 + 1 - 10 gives 2.3. With bonus levels 20 to 24 (5 of
      // them), Level 27 in chapter 1 gives 27 + 1 - 10 - 5 = 13, shown as 2.13.
      if (Level > _gameManager.GetGameSettings().LastBonusLevel)
      {
        int allBonusLevelsCount = _gameManager.GetGameSettings().LastBonusLevel - _gameManager.GetGameSettings().FirstBonusLevel + 1;
        Number.text = $"{_chapter+1}.{Level + 1 - _chapter * _gameManager.GetGameSettings().ChapterLength - allBonusLevelsCount}";
      }
      else
      {
        Number.text = $"{_chapter+1}.{Level + 1 - _chapter * _gameManager.GetGameSettings().ChapterLength}";
      }

      _profileName = _saveManager.GetActiveStorageReference().DisplayName;
      for (int i = _gameManager.GetGameSettings().FirstBonusLevel; i < _gameManager.GetGameSettings().LastBonusLevel + 1; i++)
      {
        if (_levelCompletedManager.CheckCompliteLevel(_profileName, i))
        {
          _completedBonusLevelsCount++;
        }
      }
      if (_saveManager.GetActiveStorage().GetCurrentChapter() == 4)
      {
        _completedBonusLevelsCount = 0;
      }
      // Exposed through IsActive; uses the same unlock rule as the click handler.
      _isActive = _levelCompletedManager.GetLevelCompletedCount(_saveManager.GetActiveStorageReference().DisplayName) - _completedBonusLevelsCount >= Level || _devModeManager.DevModeFlag;
    }

    private void OnInputDown(InputKeyDownSignal signal)
    {
      if (signal.ActionType == PlayerActionTypes.Accept)
      {
        // Accept clicks only the selected stand, with no window open and no comic selected
        // (current comics -1).
        if (Level == _saveManager.GetActiveStorage().GetCurrentLevel() && 
            !signal.IsSomeWindowOpen && 
            _saveManager.GetActiveStorage().GetCurrentComics() == -1)
        {
          OnButtonClick();
        }
      }
    }
    
    public void OnLevelSettingsUpdated(LevelSettingsUpdatedSignal signal)
    {
      int level = signal.Level;

      SetImage(level);

      // The lit Current stand and the hero appear only on the selected level; other stands show
      // the Enable stand.
      Current.gameObject.SetActive(level == Level);
      Enable.gameObject.SetActive(!(level == Level));
      Hero.gameObject.SetActive(level    == Level);

      if (level == Level)
      {
        // Only the selected stand drives the scroll, passing its own anchored position negated.
        _uiScrollContent.SetAlignment(-_rectTransform.anchoredPosition);
      }
    }

    private void OnDestroy()
    {
      _signalBus.Unsubscribe<LevelSettingsUpdatedSignal>(OnLevelSettingsUpdated);
      _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
      Button.onClick.RemoveAllListeners();
    }

    private void LoadImage()
    {
      // Adds one key per StandType, so a second call would throw on duplicate keys; it runs once
      // from Construct.
      foreach (StandType i in Enum.GetValues(typeof(StandType)))
      {
        _dictionary.Add(i, null);
        // Each callback captures its own loop variable, so it writes to the key it was requested
        // for.
        _uiIconLocator.GetIconToStringAsync(i.ToString(), x => { _dictionary[i] = x; });
      }
    }

    private void SetImage(int level)
    {
      // Current gets the lit sprite, or its puzzle variant, only when this stand is selected.
      // Enable depends on progress: the next level to play gets the plain or puzzle stand, later
      // levels a question mark, and completed levels a star sprite.
      int completedLevelsCount = _levelCompletedManager.GetLevelCompletedCount(_profileName) - _completedBonusLevelsCount;
      {
        bool isLevelGetPuzzlePart = _puzzleManager.IsLevelGetPuzzlePart(_saveManager.GetActiveStorageReference().DisplayName, Level);
        if (level == Level)
        {
          if (isLevelGetPuzzlePart)
          {
            Current.sprite = _dictionary[StandType.Stand_Light_Puzzle];
          }
          else
          {
            Current.sprite = _dictionary[StandType.Stand_Light];
          }
        }
        if (completedLevelsCount == Level)
        {
          Enable.sprite = _dictionary[StandType.Stand];
          if (isLevelGetPuzzlePart)
          {
            Enable.sprite = _dictionary[StandType.Stand_puzzle];
            return;
          }
        }
        else if (completedLevelsCount < Level)
        {
          Enable.sprite = _dictionary[StandType.Question];
        }
        else
        {
          // A star count of 1 to 3 picks the matching sprite; any other value falls back to the
          // plain or puzzle stand.
          int isLevelGetStar = _levelCompletedManager.IsLevelGetStar(_profileName, Level);
          if (isLevelGetPuzzlePart)
          {
            switch (isLevelGetStar)
            {
              case 1:
                Enable.sprite = _dictionary[StandType.Star1_puzzle];
                return;
              case 2:
                Enable.sprite = _dictionary[StandType.Star2_puzzle];
                return;
              case 3:
                Enable.sprite = _dictionary[StandType.Star3_puzzle];
                return;
              default:
                Enable.sprite = _dictionary[StandType.Stand_puzzle];
                return;
            }
          }
          switch (isLevelGetStar)
          {
            case 1:
              Enable.sprite = _dictionary[StandType.Star1];
              return;
            case 2:
              Enable.sprite = _dictionary[StandType.Star2];
              return;
            case 3:
              Enable.sprite = _dictionary[StandType.Star3];
              return;
            default:
              Enable.sprite = _dictionary[StandType.Stand];
              break;
          }
        }
      }
    }
  }
}
