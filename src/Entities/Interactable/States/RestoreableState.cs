using System.Collections.Generic;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.Signals;
using Game.Entities.Settings;
using Game.Effects;
using Game.Helpers;
using Game.Managers.AudioManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.BoosterManager;
using Game.Managers.BoosterManager.Interfaces;
using Game.UI.Interfaces;
using Game.UI.RestoreableBar.Signals;
using UnityEngine;
using Zenject;
using ModestTree;
using Spine.Unity;

#pragma warning disable 0108

namespace Game.Entities.Interactable.States
{
	/// <summary>
	/// A restorable object that alternates between Ready and Restore. Awake gathers the child
	/// visuals other than the working animation: child 0 is the ready look and the later children
	/// are restore stages. A finished interaction switches to Restore. Tick then runs a timeout
	/// down at the current speed, swaps stage visuals by progress and returns to Ready with a
	/// punch. Frozen signals are handled only between Enter and Exit, and Construct takes the
	/// timeout from the balance settings.
	/// </summary>
	public class RestoreableState : BaseState, IRecoveryBonusProvider
	{
		protected enum EState
		{
			Ready = 0,
			WaitingCommand,
			Waiting,
			Restore,
		}

		protected float _currentTimeout = 15f;
		protected float _maxTimeout = 15f;
		protected GameObject[] _childGameObjects;

		protected EState _currentState;
		protected float _speedMultiplier = 1f;
		protected float _currentMultiplier = 1f;
		protected bool _isFrozen = false;
		public SkeletonAnimation WorkingAnimation;

		/// <summary>
		/// Hierarchy order matters here: index 0 must be the ready visual and indices from 1 upward
		/// the restore stages in order. SetReady(true) starts the object ready without playing a
		/// sound.
		/// </summary>
		private void Awake()
		{
			var tmpList = new List<GameObject>();
			for (int i = 0; i < transform.childCount; i++)
			{
				if (WorkingAnimation == null || transform.GetChild(i).gameObject != WorkingAnimation.gameObject)
				{
					tmpList.Add(transform.GetChild(i).gameObject);
				}
			}

			_childGameObjects = tmpList.ToArray();
			WorkingAnimation?.Initialize(false);
			
			
			SetReady(true);
		}

		#region RestoreableState

		public override void StartLightRestorable()
		{
			_materialAnimator.StartFlashing();
			IsLight = true;
		}

		public override void StopLightRestorable()
		{
			_materialAnimator.StopFlashing();
			IsLight = false;
		}

		public override bool IsInteractable()
		{
			return base.IsInteractable() && IsReady();
		}
		
		public override bool IsInteractableOrWorking()
		{
			return base.IsInteractable();
		}

		public override void OnInteractionStarted()
		{
			base.OnInteractionStarted();
			if (WorkingAnimation != null)
			{
				foreach (var gameObjectT in _childGameObjects)
				{
					gameObjectT.gameObject.SetActive(false);
				}

				WorkingAnimation.gameObject.SetActive(true);

				var track = WorkingAnimation.AnimationState.GetCurrent(0);
				var settingsInteractionTime = GetBalanceSettings().InteractionTime;

		
				track.TrackTime = 0;
				// Scales the clip so it plays exactly once over the interaction. For example, a 2
				// s clip with a 4 s interaction time gets TimeScale 0.5. Track 0 must already hold
				// an animation entry.
				track.TimeScale = track.Animation.Duration / settingsInteractionTime;
			}
		}

		public override void OnInteractionCancelled()
		{
			base.OnInteractionCancelled();
			SetReady(true);
		}

		public override void OnInteractionFinished(int multiplier = 1)
		{
			base.OnInteractionFinished(multiplier);
			// An interaction can only finish from Ready, which matches IsInteractable refusing
			// anything else.
			Assert.That(IsReady());
			SetRestore();
		}

		public override void AppliedBooster(BoosterType boosterType, params object[] args)
		{
			base.AppliedBooster(boosterType, args);

			if (boosterType == BoosterType.Acceleration)
			{
				// Acceleration expects args[0] to be a boxed float; any other type fails the cast.
				SetSpeedMultiplier((float) args[0]);
			}
		}

		#endregion

		#region IRecoveryBonusProvider

		public void SetSpeedMultiplier(float multiplier)
		{
			_speedMultiplier = multiplier;
			// While frozen, the effective speed is 0, but the requested speed stays in
			// _speedMultiplier so that unfreezing restores it.
			_currentMultiplier = _isFrozen ? 0 : _speedMultiplier;
			_signalBus.Fire<RestoreableSpeedChangedSignal>(new RestoreableSpeedChangedSignal()
			{
				Value = _currentMultiplier, 
				RestoreableState = this
			});
		}

		public bool TrySetSpeedMultiplier(float multiplier)
		{
			// Same as SetSpeedMultiplier; it always reports success.
			_speedMultiplier = multiplier;
			_currentMultiplier = _isFrozen ? 0 : _speedMultiplier;
			_signalBus.Fire<RestoreableSpeedChangedSignal>(new RestoreableSpeedChangedSignal()
			{
				Value = _currentMultiplier, 
				RestoreableState = this
			});
			return true;
		}
		
		public override bool IsAvailableBonus()
		{
			return base.IsAvailableBonus() && IsReady();
		}

		#endregion
		
		/// <summary>
		/// Shows only child 0 and notifies the bonus system, the restore bar and state listeners.
		/// The signal calls tolerate a missing signal bus.
		/// </summary>
		public virtual void SetReady(bool isSilently = false)
		{
			_currentState = EState.Ready;

			WorkingAnimation?.gameObject.SetActive(false);

			for (int i = 0; i < _childGameObjects.Length; i++)
			{
				_childGameObjects[i].SetActive(i == 0);
			}

			

			_signalBus?.Fire<UpdateBonusSignal>(new UpdateBonusSignal(){BonusType = BonusType.MultifunctionalHammer});
			_signalBus?.Fire<RestoreableStopRestoreSignal>(new RestoreableStopRestoreSignal()
			{
				RestoreableState = this
			});
			_signalBus?.Fire<StateChangedSignal>(new StateChangedSignal());
			if (!isSilently)
			{
				// The sound plays only for non-silent transitions, such as a restore timing out in
				// Tick.
				_audioManager.Play(AudioSettings.Special1);
			}

			
		}

		/// <summary>
		/// Resets the timeout to the full value and shows the first stage. The start signal carries
		/// the current, possibly frozen, multiplier so the restore bar can run at the same speed.
		/// </summary>
		public virtual void SetRestore()
		{
			_currentState = EState.Restore;
			_currentTimeout = _maxTimeout;
			WorkingAnimation?.gameObject.SetActive(false);
			for (int i = 0; i < _childGameObjects.Length; i++)
			{
				_childGameObjects[i].SetActive(i == 1);
			}

			_signalBus?.Fire<RestoreableStartRestoreSignal>(new RestoreableStartRestoreSignal()
			{
				RestoreableState = this,
				CurrentValue = _currentTimeout,
				MaxValue = _maxTimeout,
				Multiplier = _currentMultiplier
			});
		}

		public bool IsReady()
		{
			return _currentState == EState.Ready;
		}

		public bool IsRestore()
		{
			return _currentState == EState.Restore;
		}

		#region BaseState

		public override bool IsShowingHint()
		{
			return base.IsShowingHint() && IsReady();
		}

		public override void Tick()
		{
			base.Tick();
			if (IsRestore())
			{
				// A multiplier of 0 while frozen stops the countdown.
				_currentTimeout -= Time.deltaTime * _currentMultiplier;
				if (_currentTimeout <= 0)
				{
					SetReady();

					Punch();
				}
				else
				{
					float rate = 1f - _currentTimeout / _maxTimeout;
					// Maps progress onto stages 1 to Length-1. For example, with 5 children and a
					// multiplier of 3, rate 0 gives index 1, rate 0.5 gives 1 + RoundToInt(1.5) =
					// 3, and rate 1 gives 4. With only two children the index stays at 1.
					int index = 1 + Mathf.RoundToInt(rate * ((_childGameObjects.Length - 2)));
					for (int i = 0; i < _childGameObjects.Length; i++)
					{
						_childGameObjects[i].SetActive(i == index);
					}
				}
			}
		}

		#endregion

		public override void Enter()
		{
			base.Enter();
			_signalBus?.Subscribe<FrozenStateChangedSignal>(OnFrozenStateChanged);
		}

		public override void Exit()
		{
			base.Exit();
			_signalBus?.Unsubscribe<FrozenStateChangedSignal>(OnFrozenStateChanged);
		}

		public void OnFrozenStateChanged(FrozenStateChangedSignal signal)
		{
			// Only a freeze on this object's own waypoint applies. Reapplying the stored speed
			// recomputes the effective multiplier and re-signals it.
			if (_pathController.CheckWayPoint(signal.Point))
			{
				_isFrozen = signal.Flag;
				SetSpeedMultiplier(_speedMultiplier);
			}
		}

		/// <summary>
		/// The end state shows the first restore stage rather than the ready visual.
		/// </summary>
		public override void ToEndState()
		{
			base.ToEndState();
			for (int i = 0; i < _childGameObjects.Length; i++)
			{
				_childGameObjects[i].SetActive(i == 1);
			}
		}

		#region Construct

		[Inject]
		private void Construct()
		{
			// The balance value replaces the 15 s default as both the full and the current
			// timeout.
			_maxTimeout = BalanceSettings.FloatParam0;
			_currentTimeout = _maxTimeout;
		}

		#endregion
	}
}
