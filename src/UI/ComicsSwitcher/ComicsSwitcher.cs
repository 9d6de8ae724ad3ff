/*
 * Plays a sequence of Comics panels in a coroutine, then records that the sequence was viewed and
 * moves the game to the map or to level loading. Buttons and Accept/Reject input only raise
 * _nextFlag and _skipFlag, which the Show coroutine polls once per frame. Construct must run
 * first: it wires the listeners and starts Show, which reads the save storage and game settings.
 */
#region NAMESPACES

using System.Collections;
using DG.Tweening;
using Game.Managers.AudioManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Game.UI.Buttons;

#endregion


namespace Game.UI.ComicsSwitcher
{
  public class ComicsSwitcher : MonoBehaviour
  {
    [SerializeField] private Image _fade;

    private GameManager                  _gameManager;
    private IInputManager                _inputManager;
    private LocalizationSystem           _localizationSystem;
    [SerializeField] private Button _next1;
    [SerializeField] private Button _next2;
    private bool                         _nextFlag;
    private ISaveManager                 _saveManager;
    private SignalBus                    _signalBus;
    [SerializeField] private Button _skip;
    private bool                         _skipFlag;
    [SerializeField] private Text   _text;
    private GamepadIcon _gamepadIcon;

    public Comics[] Comics;
    /// <summary>
    /// Storage key for this sequence; whether it is already present decides alreadyViewed.
    /// </summary>
    public string ComicsKey;
    public float Delay;
    public int NextLevel;

    [Inject]
    public void Construct(LocalizationSystem localizationSystem, SignalBus signalBus, GameManager gameManager,
                          ISaveManager saveManager, IInputManager inputManager, GamepadIcon gamepadIconProvider)
    {
      _gamepadIcon = gamepadIconProvider;
      _saveManager = saveManager;
      _gameManager = gameManager;
      _localizationSystem = localizationSystem;
      _inputManager = inputManager;
      _signalBus = signalBus;
      _skip.onClick.AddListener(OnSkip);
      _next1.onClick.AddListener(OnNext);
      _next2.onClick.AddListener(OnNext);

      StartCoroutine(Show());

      _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
    }

    public void OnInputDown(InputKeyDownSignal signal)
    {
      // Accept acts like a Next button press and Reject like Skip, each with a click sound.
      if (signal.ActionType == PlayerActionTypes.Accept)
      {
        _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
        OnNext();
      }
      if (signal.ActionType == PlayerActionTypes.Reject)
      {
        _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
        OnSkip();
      }
    }

    public void OnSkip()
    {
      _skipFlag = true;
    }

    public void OnNext()
    {
      _nextFlag = true;
    }

    private IEnumerator Show()
    {
      _gamepadIcon?.GetGamepadIconImage(_skip, PlayerActionTypes.Reject);
      _gamepadIcon?.GetGamepadIconImage(_next2, PlayerActionTypes.Accept);

      var storage = _saveManager.GetActiveStorage();
      // alreadyViewed is read before the key is set, so it is false only the first time this
      // sequence runs.
      bool alreadyViewed = storage.Has(ComicsKey);
      storage.Set(ComicsKey, true);

      // Starts fully opaque with zero duration so the first panel is revealed by the fade-in
      // below.
      _fade.DOFade(1, 0);

      foreach (var comics in Comics)
      {
        // Once skip is set, the remaining panels are passed over without playing.
        if (!_skipFlag)
        {
          _fade.DOFade(0, comics.IsNeedFadeIn() ? 0.5f : 0);
          _text.text = _localizationSystem._(comics.GetComicsText());
          comics.Play();
          while (comics.IsPlaying() && !_nextFlag && !_skipFlag) yield return null;
          comics.Stop();
          if (comics.IsNeedFadeOut())
          {
            _fade.DOFade(1, 0.5f);
            yield return new WaitForSeconds(0.5f);
          }
          // Cleared per panel so one Next press advances exactly one panel; the skip flag is never
          // cleared.
          _nextFlag = false;
        }
      }

      yield return null;

      if (NextLevel >= 0 && !alreadyViewed)
      {
        storage.SetCurrentLevel(NextLevel);

        // On a first view that lands on the level before the first bonus level or on the max
        // level, the map opens at the chapter of the following level; with ChapterLength 10 and
        // NextLevel 9 that is (9+1)/10-1 = 0.
        if (NextLevel+1 == _gameManager.GetGameSettings().FirstBonusLevel || NextLevel == _gameManager.GetGameSettings().MaxLevel)
        {
          var chapter = (NextLevel + 1) / _gameManager.GetGameSettings().ChapterLength - 1;
          storage.SetCurrentChapter(chapter);
          _gameManager.ChangeState(GameState.Map);
        }
        else
          _gameManager.ChangeState(GameState.LevelLoading);
      }
      else
      {
        storage.SetCurrentLevel(NextLevel);

        // Integer division: ChapterLength 10 and NextLevel 25 give chapter 2; at a MaxLevel of 30
        // the extra -1 also gives 2 rather than 3.
        var chapter = NextLevel / _gameManager.GetGameSettings().ChapterLength;
        if (NextLevel == _gameManager.GetGameSettings().MaxLevel)
        {
          chapter = NextLevel / _gameManager.GetGameSettings().ChapterLength - 1;
        }
        storage.SetCurrentChapter(chapter);
        _gameManager.ChangeState(GameState.Map); 
      }
    }

    private void OnDestroy()
    {
      _skip.onClick.RemoveAllListeners();
      _next1.onClick.RemoveAllListeners();
      _next2.onClick.RemoveAllListeners();
    }
  }
}
