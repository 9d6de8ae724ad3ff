/*
 * Shows a restart prompt that names a level and offers replay or exit. Show takes the level from
 * its argument or the save and formats it as a bonus number or a chapter.level label, using the
 * game settings' bonus ranges and chapter length. It then fades in and announces that a window is
 * open. Replay, from its button or the Dialog action, either opens the no-life window or writes
 * the level back to the save and switches the game to level loading. Exit and the Back action only
 * hide the window. The _currentLevel value that Show sets is the one replay uses later.
 */
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.LifesManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.Signals;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.RestartWindow
{
    public class RestartWindow : MonoBehaviour, IWindow, IInitializable
	{
		#region Inspector Variables

        [SerializeField] 
        private Text _levelText;
        
		[SerializeField]
		private Button _exitButton = default;

        [SerializeField]
        private Button _replayButton = default;

        [SerializeField]
        private Text _replayText = default;

        #endregion

        #region Non-Inspector Variables

        private readonly string _localKitPreffix = "ui.window.restart.";
        
        private CanvasGroup _canvasGroup;
        
        private int _currentLevel;
        
        private WindowManager _windowManager;
        
        private LocalizationSystem _localizationSystem;
        
        private GameManager _gameManager;
        
        private SignalBus _signalBus;

        private ISaveManager _saveManager;
        
        private GamepadIcon _gamepadIcon;
        
        private LifesManager _lifesManager;
        
		#endregion
        
		public void Initialize()
		{
			gameObject.SetActive(false);
		}

		public void Show(params object[] args)
		{
			_currentLevel = _saveManager.GetActiveStorage().GetCurrentLevel();
			// args[0] must be a boxed int. A value of -1 keeps the saved current level, and any
			// other value overrides it; an empty args array throws here.
			if ((int) args[0] != -1)
			{
				_currentLevel = (int) args[0];
			}

			int chapter = _saveManager.GetActiveStorage().GetCurrentChapter();
            
            int firstBonusLvl = _gameManager.GetGameSettings().FirstBonusLevel;
            int lastBonusLvl = _gameManager.GetGameSettings().LastBonusLevel;
            int ceBonusLvl = _gameManager.GetGameSettings().CeBonusLevel;
            
            // Bonus levels are the inclusive range from first to last, plus every level from the
            // CE bonus level up. These get a bonus label rather than a chapter.level label.
            if ((_currentLevel >= firstBonusLvl && _currentLevel <= lastBonusLvl) || _currentLevel >= ceBonusLvl)
            {
                // Normal bonuses are numbered by the saved chapter plus one. From the CE bonus
                // level on, the number is CeBonusLevel / ChapterLength, e.g. 200 / 20 gives 10.
                int? bonus = _saveManager.GetActiveStorage()?.GetCurrentChapter()+1;
                //CE BONUS
                if (_currentLevel >= ceBonusLvl)
                {
                    //set ce bonus "chapter"
                    bonus = _gameManager.GetGameSettings().CeBonusLevel / _gameManager.GetGameSettings().ChapterLength;
                }
                
                _levelText.text = _localizationSystem._("ui.window.briefing.bonus", string.Format("{0}", bonus));
            }
            else if (_currentLevel > lastBonusLvl)
            {
                // Levels past the bonus range subtract that range's length. With first 100 and
                // last 104, cutedLevel is 5, so with ChapterLength 20, chapter 5 and level 110 the
                // label is 6.(110 - 100 + 1 - 5), which is 6.6.
                int cutedLevel = lastBonusLvl - firstBonusLvl + 1;
                _levelText.text = _localizationSystem._($"{_localKitPreffix}level", 
                    $"{chapter + 1}." +
                    $"{_currentLevel - _gameManager.GetGameSettings().ChapterLength * chapter + 1 - cutedLevel}");
            }
            else
            {
                // Zero-based level and chapter become one-based: chapter 1, ChapterLength 20 and
                // level 25 give the label 2.6.
                _levelText.text = _localizationSystem._($"{_localKitPreffix}level", 
                    $"{chapter + 1}." +
                    $"{_currentLevel - _gameManager.GetGameSettings().ChapterLength * chapter + 1}");
            }

			// Running fades are completed before reactivating, so a pending Hide callback cannot
			// deactivate the window after this Show.
			DOTween.Complete(_canvasGroup);
			DOTween.Complete(transform);
			gameObject.SetActive(true);
			_canvasGroup.interactable = true;
			_canvasGroup.blocksRaycasts = true;
			
			// Puts the gamepad prompts for Accept and Reject on the replay and exit buttons. This
			// is skipped when no gamepad icon service was injected.
			_gamepadIcon?.GetGamepadIconImage(_replayButton, PlayerActionTypes.Accept);
            _gamepadIcon?.GetGamepadIconImage(_exitButton, PlayerActionTypes.Reject);
			
			_canvasGroup.DOFade(1.0f, 0.2f);
			
			_signalBus?.Fire<OpenWindowSignal>(new OpenWindowSignal());
			_signalBus.Fire(new InputWindowsSignal { IsWindowOpen = true });
		}

		public void Hide()
		{
			DOTween.Complete(_canvasGroup);
			_canvasGroup
				.DOFade(0.0f, 0.2f)
				.OnComplete(() =>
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

		[Inject]
        public void Construct(
	        WindowManager windowManager,
	        GameManager gameManager,
	        LocalizationSystem localizationSystem,
	        ISaveManager saveManager,
	        SignalBus signalBus,
            GamepadIcon gamepadIcon,
            LifesManager lifesManager)
		{
            _lifesManager = lifesManager;
            _gameManager = gameManager;
            _windowManager = windowManager;
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;
            _saveManager = saveManager;

            //create canvas group
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = _canvasGroup.blocksRaycasts = false;
            _gamepadIcon = gamepadIcon;
            _windowManager.RegisterWindow(this);
            
			_replayButton.onClick.AddListener(OnReplayClick);
			_replayButton.onClick.AddListener(() =>
				_signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }));
			
            _exitButton.onClick.AddListener(OnExitClick);
            _exitButton.onClick.AddListener(() =>
                _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }));
            
            _signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
            Localize();
            
            // Keyboard and gamepad actions reach the window through this signal; OnDestroy
            // unsubscribes it.
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
		}
		
        private void OnInputDown(InputKeyDownSignal signal)
		{
			PlayerActionTypes actionType = signal.ActionType;
			switch (actionType)
			{
				case PlayerActionTypes.Dialog:
				{
					// The action is handled only while this window is active and the signal
					// reports that some window is open, so the key does nothing while the window
					// is hidden.
					if (gameObject.activeSelf && signal.IsSomeWindowOpen)
					{
						_signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick });
						OnReplayClick();
					}
					break;
				}
				case PlayerActionTypes.Back:
				{
					if (gameObject.activeSelf && signal.IsSomeWindowOpen)
					{
						_signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick });
						OnExitClick();
					}
					break;
				}
			}
		}

		/// <summary>
		/// The method is virtual so subclasses can change the labels, and it runs from Construct
		/// and on each language change. The level label set here is recomputed from the save and is
		/// replaced by Show's own label whenever the window opens.
		/// </summary>
		protected virtual void Localize()
		{
			_replayText.text = _localizationSystem._(_localKitPreffix + "replay");
			var saveStorage = _saveManager.GetActiveStorage()?.GetCurrentLevel();
			int chapter = _saveManager.GetActiveStorage().GetCurrentChapter();
            
			_levelText.text = _localizationSystem._($"{_localKitPreffix}level", 
				$"{chapter + 1}." +
				$"{saveStorage - _gameManager.GetGameSettings().ChapterLength * chapter - 1}");
		}

		#region Private methods
		
		private void OnExitClick()
		{
			_windowManager.Hide(this);
		}
        
        private void OnReplayClick()
        {
            // With no life left the no-life window opens over this one in place of the level.
            if (!_lifesManager.IsLifes)
            {
                _windowManager.Show<BuyLifeWindow.NotLifeWindow>();
                return;
            }
            
            int firstBonusLvl = _gameManager.GetGameSettings().FirstBonusLevel;
            int lastBonusLvl = _gameManager.GetGameSettings().LastBonusLevel;
            int ceBonusLvl = _gameManager.GetGameSettings().CeBonusLevel;
            // For bonus levels the chapter is saved as the bonus number, zero-based here. A CE
            // level with CeBonusLevel 200 and ChapterLength 20 stores chapter 9, one less than the
            // 10 that Show displays.
            if ((_currentLevel >= firstBonusLvl && _currentLevel <= lastBonusLvl) || _currentLevel >= ceBonusLvl)
            {
                int bonusNumber = _saveManager.GetActiveStorage().GetCurrentChapter();
                
                //CE level
                if (_currentLevel >= ceBonusLvl)
                {
                    //set ce bonus "chapter"
                    bonusNumber = _gameManager.GetGameSettings().CeBonusLevel / _gameManager.GetGameSettings().ChapterLength - 1;
                }
                
                _saveManager.GetActiveStorage().SetCurrentLevel(_gameManager.GetGameSettings().FirstBonusLevel + bonusNumber);
                _saveManager.GetActiveStorage().SetCurrentChapter(bonusNumber);
            }
            
            // The level saved last is the one Show recorded. Only after the save is updated does
            // the game switch to level loading and the window close.
            _saveManager.GetActiveStorage().SetCurrentLevel(_currentLevel);
            _gameManager.ChangeState(GameState.LevelLoading);
            _windowManager.Hide(this);
        }


        private void OnDestroy()
        {
            // Removes the button listeners and both signal subscriptions, so a destroyed window
            // gets no more clicks, language changes or key presses.
            _replayButton.onClick.RemoveAllListeners();
            _exitButton.onClick.RemoveAllListeners();
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
        }

        #endregion
	}
}
