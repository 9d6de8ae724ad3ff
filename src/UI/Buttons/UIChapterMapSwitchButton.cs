/*
 * Steps the active save's zero-based current chapter forward or backward, wrapping at the chapter
 * count, then either starts an unwatched comic or reopens the map for the new chapter. Construct
 * counts the profile's completed bonus levels, binds the matching gamepad bumper icon, registers
 * click listeners, sets visibility through HideButton, subscribes to input and writes the label.
 * The chapter and level stored in the active save storage are shared state: OnButtonClick writes
 * them, and NextMap, HideButton, GetChapters and OnLocalize read them back. A bumper press goes
 * through OnInputDown into the same OnButtonClick path as a click.
 */
using Game.Helpers.DevModeManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.ComicsManager;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons
{
    public class UIChapterMapSwitchButton : MonoBehaviour
    {
        /// <summary>
        /// Direction of the step; Forward is bound to the right bumper and Backward to the left
        /// bumper.
        /// </summary>
        public enum eMode
        {
            Forward,
            Backward
        }

        private ComicsManager _comicsManager;

        private bool _devModeFlag;
        private GameManager _gameManager;

        /// <summary>
        /// Completed levels in the inclusive range FirstBonusLevel..LastBonusLevel for this
        /// profile; HideButton subtracts it so bonus levels do not count toward unlocking the next
        /// chapter.
        /// </summary>
        private int _completedBonusLevelsCount;

        private LevelCompletedManager _levelCompletedManager;
        private LocalizationSystem _localizationSystem;
        private string _profileName;

        private ISaveManager _saveManager;

        private SignalBus _signalBus;

        public Button Button;
        public Text ChapterText;
        public eMode Mode;

        [Inject]
        public void Construct(
            ISaveManager saveManager,
            GameManager gameManager,
            SignalBus signalBus,
            LocalizationSystem localizationSystem,
            DevModeManager devModeManager,
            LevelCompletedManager levelCompletedManager,
            UIChapterMapSwitchButton[] uiSwitchChapterButtons,
            ComicsManager comicsManager,
            GamepadIcon gamepadIconProvider
        )
        {
            _signalBus = signalBus;
            _gameManager = gameManager;
            _saveManager = saveManager;
            _comicsManager = comicsManager;
            _localizationSystem = localizationSystem;
            _devModeFlag = devModeManager.DevModeFlag;
            _levelCompletedManager = levelCompletedManager;
            _profileName = _saveManager.GetActiveStorageReference().DisplayName;

            // Both ends are inclusive, so with FirstBonusLevel 61 and LastBonusLevel 65 the loop
            // checks five levels.
            for (var i = _gameManager.GetGameSettings().FirstBonusLevel; i <= _gameManager.GetGameSettings().LastBonusLevel; i++)
            {
                if (_levelCompletedManager.CheckCompliteLevel(_profileName,i))
                {
                    _completedBonusLevelsCount++;
                }
            }

            // When the stored chapter is 4, the count is reset so HideButton compares against the
            // profile's full completed-level count.
            if (_saveManager.GetActiveStorage().GetCurrentChapter() == 4)
            {
                _completedBonusLevelsCount = 0;
            }
            
            // Mode is read during injection, so it must already hold its serialized value when
            // Construct runs.
            if (Mode == eMode.Forward) {
                gamepadIconProvider?.GetGamepadIconImage(Button, PlayerActionTypes.RightBumper);
            } else if (Mode == eMode.Backward) { 
                gamepadIconProvider?.GetGamepadIconImage(Button, PlayerActionTypes.LeftBumper);
            }
            
            // The step logic is registered before the click sound, so a click runs OnButtonClick
            // first and then fires the sound signal.
            Button.onClick.AddListener(OnButtonClick);
            Button.onClick.AddListener(()=>{
                _signalBus.Fire(new UIAudioPlaySignal()
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            
            // HideButton runs before the input subscription; the active state it sets is what
            // OnInputDown checks before reacting to a bumper.
            HideButton();
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
            OnLocalize();
        }

        /// <summary>
        /// A bumper press calls OnButtonClick directly instead of invoking onClick, so the click
        /// sound is fired here by hand; it acts only when the bumper matches Mode, the object is
        /// active and no window is open.
        /// </summary>
        private void OnInputDown(InputKeyDownSignal signal) {
            switch (signal.ActionType) {
                case PlayerActionTypes.LeftBumper:
                    if (Mode == eMode.Backward && gameObject.activeSelf && !signal.IsSomeWindowOpen) {
                        OnButtonClick();
                        _signalBus.Fire(new UIAudioPlaySignal()
                        {
                            AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                        });
                    }
                    break;
                case PlayerActionTypes.RightBumper:
                    if (Mode == eMode.Forward && gameObject.activeSelf && !signal.IsSomeWindowOpen) {
                        OnButtonClick();
                        _signalBus.Fire(new UIAudioPlaySignal()
                        {
                            AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// The label always shows a one-based chapter number: with stored chapter 2 (the third),
        /// Forward shows "4" (chapter + 2) and Backward shows "2".
        /// </summary>
        private void OnLocalize() {
            var chapter = _saveManager.GetActiveStorage().GetCurrentChapter();
            ChapterText.text = _localizationSystem._("ui.mainmenu.map_chapter_choice", Mode == eMode.Forward ? (chapter + 2).ToString() : chapter.ToString());
        }

        /// <summary>
        /// Steps the chapter and wraps it: with ChapterCount 4, Forward from 3 gives 4, which
        /// becomes 0, and Backward from 0 gives -1, which becomes 3.
        /// </summary>
        private void OnButtonClick()
        {
            var chapter = _saveManager.GetActiveStorage().GetCurrentChapter();

            if (Mode == eMode.Forward)
            {
                chapter++;
            }
            else if (Mode == eMode.Backward)
            {
                chapter--;
            }

            if (chapter >= GetChapterCount())
            {
                chapter = 0;
            }
            else if (chapter < 0)
            {
                chapter = GetChapterCount() -1;
            }

            // The chapter is saved first because GetChapters reads it back from storage, so
            // currentLevel becomes the first level of the new chapter, e.g. ChapterLength 15 and
            // chapter 2 give level 30.
            _saveManager.GetActiveStorage().SetCurrentChapter(chapter);
            // настраиваем сейв как будто на уровне где идут комиксы 
            var currentLevel = _gameManager.GetGameSettings().ChapterLength * GetChapters();
            _signalBus.Fire(new LevelSettingsUpdatedSignal() { Level = currentLevel });
            _saveManager.GetActiveStorage().SetCurrentLevel(currentLevel); 
            var profilename = _saveManager.GetActiveStorageReference().DisplayName;
            // Dividing by the literal 15 turns the completed count into a chapter index, e.g. 32
            // completed levels give index 2.
            var completedLevelsCount = _levelCompletedManager.GetLevelCompletedCount(profilename);

            ComicsSet comics = _comicsManager.GetComicsForChapter(completedLevelsCount / 15);
            ISaveStorage _activeStorage = _saveManager.GetActiveStorage();
            // A comic counts as watched when the storage has the key "comics_" followed by that
            // index.
            bool isWatched = _activeStorage.Has("comics_" + completedLevelsCount / 15);
            // если прошли первый бонусовый уровень 
            if (completedLevelsCount >= _gameManager.GetGameSettings().FirstBonusLevel) {
                comics = _comicsManager.GetComicsForChapter(completedLevelsCount / 15 + 1);
                isWatched = _activeStorage.Has("comics_" + (completedLevelsCount / 15 + 1));
            }

            // The comic starts only when stepping forward into the chapter given by count / 15 and
            // it has not been watched; every other case goes to NextMap.
            if (comics != null && Mode == eMode.Forward && !isWatched && chapter == completedLevelsCount / 15) {
                _saveManager.GetActiveStorage().SetCurrentComics(comics.ComicsNumber);
                _gameManager.ChangeState(GameState.Comics);
            }
            else {
                NextMap(chapter);
            }
        }

        /// <summary>
        /// Returns the stored current chapter index, not a number of chapters.
        /// </summary>
        private int GetChapters()
        {
            return _saveManager.GetActiveStorage().GetCurrentChapter();
        }

        /// <summary>
        /// The out-of-range branches only set a level and return without changing state;
        /// OnButtonClick always passes an already wrapped chapter, so from there they are not
        /// reached.
        /// </summary>
        private void NextMap(int chapter)
        {
            if (chapter >= _gameManager.GetGameSettings().ChapterCount)
            {
                // следующий уровень - конец игры
                _saveManager.GetActiveStorage().SetCurrentLevel(_gameManager.GetGameSettings().ChapterCount * _gameManager.GetGameSettings().ChapterLength - 1);
                return;
            }
            else if (chapter < 0)
            {
                _saveManager.GetActiveStorage().SetCurrentLevel(0);
                return;
            }
            else
            {
                // When MaxLevel exceeds LastBonusLevel and this chapter holds level MaxLevel - 5,
                // the level is set past the chapter start by the bonus count, e.g. ChapterLength
                // 15, bonus levels 61..65 and chapter 4 give 60 + 5 = 65.
                if (_gameManager.GetGameSettings().MaxLevel > _gameManager.GetGameSettings().LastBonusLevel && chapter == (_gameManager.GetGameSettings().MaxLevel - 5) / _gameManager.GetGameSettings().ChapterLength)
                {
                    var bonusLevelsCount = _gameManager.GetGameSettings().LastBonusLevel - _gameManager.GetGameSettings().FirstBonusLevel + 1;
                    // последний уровень - спецуровень
                    _saveManager.GetActiveStorage().SetCurrentLevel(chapter * _gameManager.GetGameSettings().ChapterLength + bonusLevelsCount);
                }
            }
            // Changing to the Map state and then starting its entity makes the map load with the
            // chapter just saved.
            _saveManager.GetActiveStorage().SetCurrentChapter(chapter);
            _gameManager.ChangeState(GameState.Map);
            _gameManager.GetCurrentStateEntity().Start();
        }

        /// <summary>
        /// Activates the object first, then deactivates it for the cases below. In dev mode only
        /// the first and last chapters hide a direction. Otherwise Forward is also hidden until
        /// enough non-bonus levels are done, e.g. ChapterLength 15 on chapter 1 needs 30, so 28
        /// hides it.
        /// </summary>
        private void HideButton()
        {
            var chapter = _saveManager.GetActiveStorage().GetCurrentChapter();
            var levelComleted = _levelCompletedManager.GetLevelCompletedCount(_profileName) - _completedBonusLevelsCount;


            gameObject.SetActive(true);
            

            if (_devModeFlag)
            {
                if (chapter <= 0 && Mode == eMode.Backward)
                {
                    gameObject.SetActive(false);
                }
                if (chapter == GetChapterCount() - 1 && Mode == eMode.Forward)
                {
                    gameObject.SetActive(false);
                }
            }
            else
            {
                if (chapter <= 0 && Mode == eMode.Backward)
                {
                    gameObject.SetActive(false);
                }
                // не показываем кнопку вперёд на последней главе или если следующая глава не открыта
                if (chapter == GetChapterCount() - 1 || levelComleted < _gameManager.GetGameSettings().ChapterLength  * (GetChapters()+1))
                {
                    if (Mode == eMode.Forward) {
                        gameObject.SetActive(false);
                    }
                }
                
            }

        }

        private int GetChapterCount() {
            return _gameManager.GetGameSettings().ChapterCount;
        }

        /// <summary>
        /// Detaches the step listener and the input subscription so the signal bus does not call
        /// back into a destroyed object.
        /// </summary>
        public void OnDestroy() {
            Button.onClick.RemoveListener(OnButtonClick);
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
        }
    }
}
