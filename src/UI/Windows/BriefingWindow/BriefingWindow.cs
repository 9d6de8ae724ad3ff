/*
 * Shows the pre-level briefing window: it lists the coming level's goals, shows a localized level
 * or bonus number, and either starts the level or returns to the map. Goals arrive by signal while
 * a level is set up: a settings signal empties the list, each goal-created signal appends one, and
 * Show hands the list to BrifingGoals. Construct wires the buttons and subscriptions through Init,
 * and Initialize then deactivates the object. After that the window manager calls Show and Hide,
 * which fade a CanvasGroup added at construction.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game.Managers.AudioManager.Signals;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.GameManager;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.GoalManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.BoosterSlot;
using Game.UI.Buttons;
using Game.UI.Buttons.Signals;
using Game.UI.Windows.BriefingWindow.Components;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.PreGameplayWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.BriefingWindow
{
	public class BriefingWindow : MonoBehaviour, IWindow, IInitializable
	{
		/// <summary>
		/// Key prefix for every localized string in this window; goals, level and bonus are
		/// appended to it.
		/// </summary>
		private readonly string       _localKitPreffyx = @"ui.window.briefing.";
		private          UIBooster    _boosterSlots;
		private          BrifingGoals _brifingGoals;
		[SerializeField] private Button     _cancelButton;
		private          CanvasGroup        _canvasGroup;
		private          IGameAnalyticsGroup      _gameAnalyticsGroup;
		private          GameManager        _gameManager;
		/// <summary>
		/// Filled between a LevelSettingsInitializedSignal and the next Show; Show passes this same
		/// list object to BrifingGoals.
		/// </summary>
		private          List<IGoal>        _goals;
		[SerializeField] private Text       _goalsText;
		private          int                _level;
		[SerializeField] private Text       _levelNumText;
		private          ELevelType         _levelType;
		private          LocalizationSystem _localizationSystem;
		[SerializeField] private Button     _playButton;
		private          ISaveManager       _saveManager;
		private GamepadIcon _gamepadIcon;
		private          SignalBus          _signalBus;
		/// <summary>
		/// Real-time stamp set in Show; Hide subtracts it to report whole seconds, so
		/// Time.timeScale does not affect it.
		/// </summary>
		private          float              _spentTime;
		private          WindowManager      _windowManager;


		public void Initialize()
		{
			// Looked up once here; Initialize runs after Construct, so the window is already
			// registered and subscribed when it is switched off.
			_boosterSlots = GetComponentInChildren<UIBooster>();

			gameObject.SetActive(false);
		}

		public void Show(params object[] args)
		{
			// With no active storage this falls back to the ELevelType whose value is 0.
			_levelType = (ELevelType) (_saveManager.GetActiveStorage()?.GetTypeLevel() ?? 0);

			// The saved chapter serves Current and Previous; the Random case below replaces it.
			int chapter = _saveManager.GetActiveStorage().GetCurrentChapter();
			
			// Starts the visit timing that Hide closes.
			_spentTime = Time.realtimeSinceStartup;
			_gameAnalyticsGroup.ScreenVisit(EScreenType.Briefing);
			
			_brifingGoals.SetNewGoals(_goals);

			switch (_levelType)
			{
				case ELevelType.Current:
					// For the current type the stored level is zero-based, so stored 4 shows level
					// 5; the previous type uses the stored value as it is, which numbers the level
					// before it. LevelSettingsManager takes the settings of the level the type plays.
					_level = (_saveManager.GetActiveStorage()?.GetCurrentLevel() ?? 0) + 1;
					break;
				case ELevelType.Previous:
					_level = _saveManager.GetActiveStorage()?.GetCurrentLevel() ?? 1;
					break;
				case ELevelType.Random:
					// The random level is numbered by its own chapter, not the saved one: a bonus
					// level by its place in the bonus range, a later level without the bonus levels.
					var random = _saveManager.GetActiveStorage()?.GetRandomLevel() ?? 0;
					var settings = _gameManager.GetGameSettings();
					// Inclusive count of bonus levels: first 40 and last 44 give 5.
					var bonusLevels = settings.LastBonusLevel - settings.FirstBonusLevel + 1;
					_level = random + 1;
					// Say ChapterLength is 20 and the bonus levels are 40 to 44: random 13 gives
					// chapter 0, random 42 gives 2 (the third bonus level), and random 45 gives
					// (45 - 5) / 20 = 2.
					chapter = random < settings.FirstBonusLevel ? random / settings.ChapterLength
						: random <= settings.LastBonusLevel ? random - settings.FirstBonusLevel : (random - bonusLevels) / settings.ChapterLength;
					break;
			}
			
			// For Random this is _level - 1, the random value itself; otherwise it is the stored
			// level.
			var currentLevel = _levelType == ELevelType.Random ? _level - 1 : _saveManager.GetActiveStorage()?.GetCurrentLevel();
			// && binds tighter than ||, so a level in the inclusive bonus range, or any level from
			// CeBonusLevel on, shows the bonus caption with chapter + 1 instead of chapter.level.
			if (currentLevel >= _gameManager.GetGameSettings().FirstBonusLevel && currentLevel <= _gameManager.GetGameSettings().LastBonusLevel ||
			    currentLevel >= _gameManager.GetGameSettings().CeBonusLevel)
			{
				var levelNumber = chapter + 1;
				_levelNumText.text = _localizationSystem._($"{_localKitPreffyx}bonus", levelNumber.ToString());
			}
			else
			{
				// Past the bonus range the bonus levels are taken out of the number: with the
				// figures above, random 45 gives _level 46 and the text 3.(46 - 40 - 5) = 3.1.
				// Below it, Current with stored level 24 in chapter 1 gives _level 25 and 2.5.
				if(currentLevel > _gameManager.GetGameSettings().LastBonusLevel)
				{
					var bonusLevelLength = _gameManager.GetGameSettings().LastBonusLevel - _gameManager.GetGameSettings().FirstBonusLevel + 1;
					_levelNumText.text = _localizationSystem._($"{_localKitPreffyx}level", $"{chapter + 1}.{_level - _gameManager.GetGameSettings().ChapterLength * chapter - bonusLevelLength}");
				}
				else
					_levelNumText.text =
					_localizationSystem._($"{_localKitPreffyx}level", $"{chapter + 1}.{_level - _gameManager.GetGameSettings().ChapterLength * chapter}");
			}

			

			// Ends any fade still running, such as Hide's fade-out, so it cannot keep moving alpha
			// against the new fade-in.
			_canvasGroup.DOComplete();
			transform.DOComplete();
			gameObject.SetActive(true);

			// Interactivity returns at once rather than after the fade, so IsShowing is true from
			// this call on.
			_canvasGroup.interactable   = true;
			_canvasGroup.blocksRaycasts = true;
			_playButton.interactable    = true;

			_canvasGroup.DOFade(1f, 0.2f);

			_gamepadIcon?.GetGamepadIconImage(_playButton, PlayerActionTypes.Accept);
			_signalBus.Fire(new InputWindowsSignal{ IsWindowOpen = true});
		}

		public void Hide()
		{
			_canvasGroup.DOComplete();
			// The object stays active and interactive during the 0.2 s fade; only the fade's
			// completion clears interactivity and deactivates it.
			_canvasGroup.DOFade(0f, 0.2f).OnComplete(() =>
			{
				// Time is reported only while the object is still active, so a Hide on a window
				// that is already hidden records nothing.
				if (gameObject.activeSelf)
				{
					_gameAnalyticsGroup.ScreenSpentTime(EScreenType.Briefing, Mathf.RoundToInt(Time.realtimeSinceStartup - _spentTime));
				}

				_canvasGroup.interactable   = false;
				_canvasGroup.blocksRaycasts = false;

				gameObject.SetActive(false);
			});
		}

		public bool IsShowing()
		{
			// Show sets this flag at once, and Hide clears it only after its fade, so it still
			// reads true during a fade-out.
			return _canvasGroup.interactable;
		}

		/// <summary>
		/// Zenject calls this on injection; Init runs here, before Initialize, so the CanvasGroup
		/// and the registration exist from then on.
		/// </summary>
		[Inject]
		public void Construct(WindowManager windowManager, GameManager gameManager, ISaveManager saveManager, SignalBus signalBus,
			BrifingGoals brifingGoals, LocalizationSystem localizationSystem, IGameAnalyticsGroup analytics, GamepadIcon gamepadIcon)
		{
			_gameAnalyticsGroup = analytics;
			
			_gameManager = gameManager;
			_signalBus   = signalBus;

			_windowManager      = windowManager;
			_localizationSystem = localizationSystem;
			_saveManager        = saveManager;
			_gamepadIcon = gamepadIcon;

			_goals        = new List<IGoal>();
			_brifingGoals = brifingGoals;

			Init();
			
			_signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
		}

		/// <summary>
		/// Accept from keyboard or gamepad acts as Play, but only while the signal reports an open
		/// window and this object is active. It plays the click sound itself because no button
		/// click fires.
		/// </summary>
		public void OnInputDown(InputKeyDownSignal signal)
		{
			if (signal.ActionType == PlayerActionTypes.Accept && signal.IsSomeWindowOpen && gameObject.activeSelf)
			{
				_signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick });
				OnPlayClick();
			}
		}

		private void Init()
		{
			// Added in code, invisible and click-through; Show and Hide only fade and toggle this
			// group.
			_canvasGroup                = gameObject.AddComponent<CanvasGroup>();
			_canvasGroup.alpha          = 0;
			_canvasGroup.interactable   = false;
			_canvasGroup.blocksRaycasts = false;

			_windowManager.RegisterWindow(this);

			_cancelButton.onClick.AddListener(OnCancelClick);
			_cancelButton?.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }));
			_playButton.onClick.AddListener(OnPlayClick);
			_playButton?.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }));

			// Because the settings signal resets the list before a level's goals are announced,
			// only that level's goals reach Show.
			_signalBus?.Subscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
			_signalBus?.Subscribe<GoalCreatedSignal>(OnGoalCreated);
			_signalBus?.Subscribe<LocalizationChangedSignal>(Localize);

			// Run once so the texts are filled before the first Show.
			Localize();
		}

		private void Localize()
		{
			_goalsText.text    = _localizationSystem._($"{_localKitPreffyx}goals");
			// Writes the plain stored level + 1, or 1 with no storage. A localization change while
			// the window is shown replaces Show's chapter.level text with this until the next
			// Show.
			_levelNumText.text = _localizationSystem._($"{_localKitPreffyx}level", (_saveManager.GetActiveStorage()?.GetCurrentLevel() + 1 ?? 1).ToString());
		}


		public void OnLevelSettingsInitialized()
		{
			_goals.Clear();
		}

		public void OnGoalCreated(GoalCreatedSignal signal)
		{
			_goals.Add(signal.IGoal);
		}

		private void OnCancelClick()
		{
			// The map state is set before hiding, and the signal asks for the play button to be
			// enabled again.
			_gameManager.ChangeState(GameState.Map);
			_windowManager.Hide(this);
			_signalBus?.Fire(new EnablePlayButtonSignal { Flag = true });
		}

		private void OnPlayClick()
		{
			// In a loaded level Play opens the pre-gameplay window before hiding this one; shown
			// from the menu or the map, it loads the level, whose PreGameplay shows this window again.
			if (_gameManager.GetCurrentState() == GameState.PreGameplay)
				_windowManager.Show<PreGameplayWindow.PreGameplayWindow>();
			else
				_gameManager.ChangeState(GameState.LevelLoading);
			// Runs in both branches, after the next step has been started.
			_windowManager.Hide(this);
		}

		private void OnDestroy()
		{
			// Removes all four subscriptions so the bus stops calling into a destroyed component.
			_signalBus.Unsubscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
			_signalBus.Unsubscribe<GoalCreatedSignal>(OnGoalCreated);
			_signalBus.Unsubscribe<LocalizationChangedSignal>(Localize);
			_signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);

			_cancelButton.onClick.RemoveAllListeners();
			_playButton.onClick.RemoveAllListeners();
		}
	}
}
