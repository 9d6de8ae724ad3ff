/*
 * Animates a cloud worker through its animators and the facade's transform. State changes set the
 * working bool, fire the greeting trigger on Appearing, and start or stop a looping punch-scale
 * tween for Dancing. Animator speed follows a stored multiplier and drops to zero while the game
 * is paused, unless pause is ignored. The pause subscription is made in Initialize and released in
 * Dispose.
 */
using DG.Tweening;
using Game.Entities.Worker.Interfaces;
using Game.Helpers;
using Game.Managers.GameManager.Signals;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker.Cloud
{
	public class CloudAnimationController : IInitializable, IAIAnimationController, System.IDisposable
	{
		private readonly Animator[] _animators;
		private readonly int _welcomeHash = Animator.StringToHash("hello");
		private readonly int _workingHash = Animator.StringToHash("action");
		private EAIAnimationState _currentState = EAIAnimationState.Staying;

		private float _speedMultiplier = 1;
		private readonly SignalBus _signalBus;
		private bool _ignorePause = false;

		[Inject]
		private WorkerFacade _workerFacade;

		private Sequence _sequence;

		[Inject]
		public CloudAnimationController(Animator[] animators, SignalBus signalBus)
		{
			_animators = animators;
			_signalBus = signalBus;
		}

		public void SetInteractAnimation(float interactAnimation)
		{
			
		}

		public void SetDirection(Vector2 direction)
		{
			_workerFacade.GetViewController().SetDirection(eDirection.Bottom);
		}

		public void SetState(EAIAnimationState workerAnimationState)
		{
			// Repeated calls with the current state do nothing, so the greeting fires only on a
			// change into Appearing and a running tween is not restarted.
			if (_currentState != workerAnimationState)
			{
				SetWorking(workerAnimationState == EAIAnimationState.Working);
				SetApply(workerAnimationState == EAIAnimationState.Dancing);

				if (workerAnimationState == EAIAnimationState.Appearing)
					_animators.ForEach((x) => x.SetTrigger(_welcomeHash));

				_currentState = workerAnimationState;
			}
		}

		public EAIAnimationState GetState()
		{
			return _currentState;
		}

		public void SetSpeedMultiplier(float i)
		{
			// The value is stored so unpausing and SetIgnorePause can restore it; e.g. after
			// SetSpeedMultiplier(2), unpausing sets each animator back to speed 2.
			foreach (Animator item in _animators) item.speed = i;
			_speedMultiplier = i;
		}

		public void SetApply(bool flag)
		{
			if(flag)
			{
				// A tween still playing is completed and killed, and the scale is reset to one,
				// before a new tween starts, so two loops never run at once.
				if (_sequence != null && _sequence.IsPlaying())
				{
					_sequence.Kill(true);
					_workerFacade.GetGameObject().transform.localScale = Vector3.one;
				}

				// Punches the scale by 0.15 on each axis over one second with vibrato 5 and
				// elasticity 7, looping without end until SetApply(false).
				_sequence = DOTween.Sequence()
						.Append(_workerFacade.GetGameObject().transform
								.DOPunchScale(Vector3.one * 0.15f, 1, 5, 7))
						.SetLoops(-1);
			}
			else
			{
				if (_sequence != null && _sequence.IsPlaying())
				{
					_sequence.Kill(true);
					_workerFacade.GetGameObject().transform.localScale = Vector3.one;
				}
			}
		}

		public void SetMoveType(float moveType)
		{
			throw new System.NotImplementedException();
		}

		public void SetIgnorePause(bool flag)
		{
			_ignorePause = flag;

			// Setting the flag restores the stored speed at once, so paused animators resume;
			// clearing it does not re-apply an active pause.
			if (flag)
				foreach (Animator item in _animators) item.speed = _speedMultiplier;
		}

		public void Dispose()
		{
			_signalBus?.Unsubscribe<GamePauseChangedSignal>(OnGamePauseChanged);
		}

		public void Initialize()
		{
			_signalBus?.Subscribe<GamePauseChangedSignal>(OnGamePauseChanged);
		}

		public void SetWorking(bool flag)
		{
			foreach (Animator item in _animators) item.SetBool(_workingHash, flag);
		}

		public void SetSpeed(float speed)
		{
			
		}

		private void OnGamePauseChanged(GamePauseChangedSignal signal)
		{
			if (_ignorePause) return;
			// A pause sets every animator to speed 0, and unpausing restores the stored
			// multiplier.
			foreach (Animator item in _animators) item.speed = signal.Flag ? 0 : _speedMultiplier;
		}
	}
}
