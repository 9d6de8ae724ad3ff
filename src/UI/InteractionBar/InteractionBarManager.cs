/*
 * Shows a pooled progress bar over the target of each running task whose target takes all workers
 * at once, and fills it until the task ends. Initialize subscribes the handlers to SignalBus
 * signals and Dispose unsubscribes the same ones. A Running signal spawns a bar, keys it by task
 * in _currentBars and pairs it with a countdown in _timeouts. Each Tick shortens the countdowns
 * and writes each bar's fill. Finished, Cancelled, Victory or GameOver remove bars from both maps
 * and despawn them.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.BoosterManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.SpellManager.Signals;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.InteractionBar
{
	public class InteractionBarManager : IInitializable, System.IDisposable, ITickable
	{
		/// <summary>
		/// Kept in step with _timeouts: every removal path drops the bar from both maps before
		/// despawning it.
		/// </summary>
		private readonly Dictionary<Task, InteractionBar> _currentBars = new Dictionary<Task, InteractionBar>();

		private readonly Dictionary<InteractionBar, TimeoutData> _timeouts = new Dictionary<InteractionBar, TimeoutData>();

		private float _boosterMultiplier = 1f;

		private readonly Managers.GameManager.GameManager _gameManager;

		private readonly Managers.GameManager.GamePauseManager _gamePauseManager;
		private readonly InteractionBar.Pool _interactionBarPool;
		private float _multiplier = 1f;

		private readonly SignalBus _signalBus;
		public float TotemMultiplier = 1f;

		public InteractionBarManager(SignalBus signalBus, InteractionBar.Pool interactionBarPool, Managers.GameManager.GamePauseManager gamePauseManager,
			Managers.GameManager.GameManager gameManager)
		{
			_signalBus = signalBus;
			_interactionBarPool = interactionBarPool;
			_gamePauseManager = gamePauseManager;
			_gameManager = gameManager;
		}

		public void Dispose()
		{
			_signalBus.Unsubscribe<TaskStatusChangedSignal>(OnTaskStatusChanged);
			_signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
			_signalBus?.Unsubscribe<SpellStartedSignal>(OnSpellStarted);
			_signalBus?.Unsubscribe<SpellStopedSignal>(OnSpellStoped);
		}

		public void Initialize()
		{
			_signalBus.Subscribe<TaskStatusChangedSignal>(OnTaskStatusChanged);
			_signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
			_signalBus?.Subscribe<SpellStartedSignal>(OnSpellStarted);
			_signalBus?.Subscribe<SpellStopedSignal>(OnSpellStoped);
		}

		public void Tick()
		{
			// Countdowns advance while unpaused, and also during a pause if the game state is
			// BoosterApplying.
			if (!_gamePauseManager.IsPaused() || _gameManager.GetCurrentState() == GameState.BoosterApplying)
				foreach (var timeoutData in _timeouts)
				{
					// TimeoutData is a class, so setting its fields inside the foreach leaves the
					// dictionary itself unchanged and enumeration does not throw.
					timeoutData.Value.Timeout -= Time.deltaTime * timeoutData.Value.Task.GetTotalMultiplier();
					timeoutData.Key.Fill.fillAmount = timeoutData.Value.GetProgress();
				}
		}

		public void SetBoosterMultiplier(float multiplier)
		{
			_boosterMultiplier = multiplier;
		}

		private void OnTaskStatusChanged(TaskStatusChangedSignal signal)
		{
			// Targets that do not take all workers at once get no bar, so their later Finished
			// signals find no entry below.
			if (!signal.Task.GetTarget().IsAllWorkersAtOnce())
			{
				return;
			}
			if (signal.ETaskStatus == ETaskStatus.Running)
			{
				// Falls back to 1 when the target is not an IBalanceSettingsProvider; a borrowed
				// ToolBox resource forces 1 either way.
				float interval =
					(signal.Task.GetTarget() as IBalanceSettingsProvider)?.GetBalanceSettings().InteractionTime
		?? 1f;
				if (signal.Task.GetBorrowedResources()?.Any(x => x.ResourceType == Entities.Enums.EResourceType.ToolBox) == true)
					interval = 1f;

				// A zero or negative interval spawns no bar, which also keeps MaxTimeout above
				// zero for GetProgress.
				if (interval > 0f)
				{

				InteractionBar bar = _interactionBarPool.Spawn(signal.Task.GetTarget());
				// Add throws if the same task reports Running again while its bar is still
				// tracked.
				_currentBars.Add(signal.Task, bar);
				_timeouts.Add(bar, new TimeoutData
				{
					Timeout = interval,
					MaxTimeout = interval,
					Task = signal.Task
				});
				}
			}
			else if (signal.ETaskStatus == ETaskStatus.Finished || signal.ETaskStatus == ETaskStatus.Cancelled)
			{
				// Needed for tasks skipped above and for bars already cleared on Victory or
				// GameOver.
				if (_currentBars.ContainsKey(signal.Task))
				{
					InteractionBar currentInteractionBar = _currentBars[signal.Task];
					_currentBars.Remove(signal.Task);
					_timeouts.Remove(currentInteractionBar);
					_interactionBarPool.Despawn(currentInteractionBar);
				}
			}
		}

		private void OnFXTaskStatusChanged(FXUpgradeBuildingSignal signal)
		{
			if (signal.Status == ETaskStatus.Running)
			{
				InteractionBar bar = _interactionBarPool.Spawn(signal.Task.GetTarget());
				_currentBars.Add(signal.Task, bar);
				var time = signal.Task.GetCreateTime();
				_timeouts.Add(bar, new TimeoutData
				{
					Timeout = time,
					MaxTimeout = time,
					Task = signal.Task
				});
			}
			else if (signal.Status == ETaskStatus.Finished &&
			         _currentBars.ContainsKey(signal.Task))
			{
				InteractionBar currentInteractionBar = _currentBars[signal.Task];
				_currentBars.Remove(signal.Task);
				_timeouts.Remove(currentInteractionBar);
				_interactionBarPool.Despawn(currentInteractionBar);
			}
		}

		private void OnGameStateChanged(GameStateChangedSignal signal)
		{
			if (signal.NewGameState == GameState.Victory || signal.NewGameState == GameState.GameOver)
			{
				foreach (var bar in _currentBars.Values)
				{
					_timeouts.Remove(bar);
					_interactionBarPool.Despawn(bar);
				}

				// Cleared only after the loop, since removing entries while enumerating the
				// dictionary would throw.
				_currentBars.Clear();
			}
		}

		private void OnSpellStarted(SpellStartedSignal signal)
		{
			// Only Acceleration spells change _multiplier; OnSpellStoped resets it to 1.
			if (signal.SpellType == Managers.SpellManager.ESpellType.Acceleration) _multiplier = signal.Value;
		}

		private void OnSpellStoped(SpellStopedSignal signal)
		{
			if (signal.SpellType == Managers.SpellManager.ESpellType.Acceleration) _multiplier = 1f;
		}

		private class TimeoutData
		{
			public float MaxTimeout;
			public Task Task;
			public float Timeout;

			public float GetProgress()
			{
				// E.g. MaxTimeout 2 and Timeout 0.5 give 1 - 0.25 = 0.75; if Timeout goes below
				// zero before the task ends, the fill stays at 1.
				return Mathf.Clamp01(1f - Timeout / MaxTimeout);
			}
		}
	}
}
