/*
 * A map button for one comic. Initialize counts completed bonus levels and decides from progress,
 * or dev mode, whether the comic is unlocked, then sets the button, lock and label; it uses the
 * injected managers, so Construct must run first. A click stores the comic index, moves the
 * current level to the start of the current chapter and switches to the Comics state.
 * LevelSettingsUpdatedSignal toggles the current-comic highlight, and the Accept key clicks the
 * button when this is the saved current comic.
 */
using Game.Helpers.DevModeManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.LevelButton
{
  public class UIComicsButton : MonoBehaviour, IInitializable, IMapButton
  {
    [SerializeField]
    private Button _button;
    /// <summary>
    /// Bonus levels completed in the active profile, subtracted from the completed total so only
    /// main levels decide unlocking; counted up in Initialize and forced to zero in chapter 4.
    /// </summary>
    private          int    _completedBonusLevelsCount;
    [SerializeField]
    private Image  _current;
    private DevModeManager _devModeManager;
    private GameManager    _gameManager;
    [SerializeField]
    private Image          _hero;
    [SerializeField]
    private Image          _image;
    [SerializeField]
    private Image          _lockImage;
    private bool                  _isActive;
    private LevelCompletedManager _levelCompletedManager;
    [SerializeField]
    private Text              _number;
    private ISaveManager      _saveManager;
    private SignalBus         _signalBus;
    /// <summary>
    /// Comic index; the label shows it plus one, and comics 4 and 6 have their own unlock rules.
    /// </summary>
    public  int               Comics;
    private bool              _already;
    private string            _profileName;

    public void Initialize()
    {
      _profileName = _saveManager.GetActiveStorageReference().DisplayName;
      // The bonus range is inclusive at both ends, FirstBonusLevel through LastBonusLevel.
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
      if (!_devModeManager.DevModeFlag)
      {
        _already = true;
        int comics = Comics;
        // Comics other than 4 and 6 are always unlocked. Comic 4 needs main completions to reach
        // FirstBonusLevel: with FirstBonusLevel 20 and 25 completed, 3 of them bonus, 22 > 19
        // unlocks it. Comic 6 needs the full completed total to exceed MaxLevel.
        if (comics != 4)
        {
          if (comics == 6)
          {
            _already = _levelCompletedManager.GetLevelCompletedCount(_profileName)  > _gameManager.GetGameSettings().MaxLevel;
          }
        }
        else
        {
          _already = _levelCompletedManager.GetLevelCompletedCount(_profileName) - _completedBonusLevelsCount  > _gameManager.GetGameSettings().FirstBonusLevel - 1;
        }
      }
      else
      {
        _already = true;
      }
      _image.gameObject.SetActive(_already);
      _button.gameObject.SetActive(true);
      // A locked comic keeps its button object but hides the button background and blocks clicks,
      // showing the lock instead.
      _button.GetComponent<Image>().enabled = _already;
      _button.interactable                  = _already;
      _isActive                             = _already;
      _current.gameObject.SetActive(false);
      _hero.gameObject.SetActive(false);
      _lockImage.gameObject.SetActive(!_already);
      _number.gameObject.SetActive(true);
      _number.text = (Comics + 1).ToString();
    }

    public void OnButtonClick()
    {
      _saveManager.GetActiveStorage().SetCurrentComics(Comics);
      // Chapter start index: for example, ChapterLength 10 in chapter 2 gives level 20.
      int level = _gameManager.GetGameSettings().ChapterLength * _saveManager.GetActiveStorage().GetCurrentChapter();
      _saveManager.GetActiveStorage().SetCurrentLevel(level);
      _gameManager.ChangeState(GameState.Comics);
    }

    public bool IsActive()
    {
      return _isActive;
    }

    [Inject]
    public void Construct(SignalBus signalBus, ISaveManager saveManager, GameManager gameManager, DevModeManager devModeManager,LevelCompletedManager levelCompletedManager)
    {
      _devModeManager                                           = devModeManager;
      _gameManager                                              = gameManager;
      _saveManager                                              = saveManager;
      _signalBus                                                = signalBus;
      _levelCompletedManager                                    = levelCompletedManager;
      _button.onClick.AddListener(OnButtonClick);
      // The second listener plays the click sound after the click logic.
      _button.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }); });
      _signalBus.Subscribe<LevelSettingsUpdatedSignal>(OnLevelSettingsUpdated);
      _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
    }

    private void OnInputDown(InputKeyDownSignal signal)
    {
      if (signal.ActionType == PlayerActionTypes.Accept)
      {
        // Only the comic saved as current reacts, and only with no window open.
        if (_saveManager.GetActiveStorage().GetCurrentComics() == Comics)
        {
          if (!signal.IsSomeWindowOpen)
          {
            OnButtonClick();
          }
        }
      }
    }

    public void OnLevelSettingsUpdated(LevelSettingsUpdatedSignal signal)
    {
      int currentChapter = _saveManager.GetActiveStorage().GetCurrentChapter();
      int level          = signal.Level;
      // Highlights when the announced level lies before the current chapter's start, or in chapter
      // 4 equals LastBonusLevel or CeBonusLevel + 1, or in chapter 3 lies past the bonus range.
      if (level < _gameManager.GetGameSettings().ChapterLength * currentChapter ||
          (currentChapter == 4 && level == _gameManager.GetGameSettings().LastBonusLevel) ||
          (currentChapter == 4 && level == _gameManager.GetGameSettings().CeBonusLevel + 1) ||
          (currentChapter == 3 && level > _gameManager.GetGameSettings().LastBonusLevel))
      {
        // Other comics return here untouched, keeping whatever highlight state they already had.
        if (_saveManager.GetActiveStorage().GetCurrentComics() != Comics)
          return;

        _image.gameObject.SetActive(false);
        _current.gameObject.SetActive(true);
        _hero.gameObject.SetActive(true);
      }
      else
      {
        // Otherwise restore the unlocked image state computed in Initialize.
        _image.gameObject.SetActive(_already);
        _current.gameObject.SetActive(false);
        _hero.gameObject.SetActive(false);
      }
    }

    private void OnDestroy()
    {
      _button.onClick.RemoveAllListeners();
      _signalBus.Unsubscribe<LevelSettingsUpdatedSignal>(OnLevelSettingsUpdated);
      _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
    }
  }
}
