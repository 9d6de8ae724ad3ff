/*
 * Drives a worker's Animator parameters and facing from AI animation states. SetState turns one
 * state into the speed, working and dancing parameters on every animator. The speed value also
 * starts or stops move audio through the facade. While the state is Moving, Tick re-derives facing
 * from the movement vector each frame. Animation events go to the current task's target, and the
 * pause signal freezes or restores animator speed, so both depend on Initialize having subscribed
 * and stop after Dispose.
 */
using System;
using Game.Entities.Worker.Interfaces;
using Game.Managers.GameManager.Signals;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker.Dinosaur
{
	public class DinosaurAnimationController: IInitializable, ITickable, IAIAnimationController, IDisposable
	{
		/// <summary>
		/// Field-injected after the constructor runs, so it is used only from later calls, never
		/// inside the constructor.
		/// </summary>
		[Inject]
		private WorkerFacade _workerFacade;

		[Inject]
		public DinosaurAnimationController(WorkerMovementController workerMovementController, Animator[] animators, WorkerAnimatorEventListener animatorEventListener, SignalBus signalBus, WorkerModel workerModel)
		{
			_animators = animators;
			_animatorEventListener = animatorEventListener;
			_workerMovementController = workerMovementController;
			_signalBus = signalBus;
			_workerModel = workerModel;
		}

		public void SetInteractAnimation(float interactAnimation)
		{
			foreach (var animator in _animators)
			{
				animator.SetFloat(_interactTypeHash, interactAnimation);
			}
		}

		/// <summary>
		/// Maps the vector's signs to one of four diagonal facings; zero components fall to the
		/// later branches, e.g. (0, 1) and (0, 0) both give BottomRight, while (-1, 0) gives
		/// BottomLeft.
		/// </summary>
		public void SetDirection(Vector2 direction)
		{
			if (direction.x > 0 && direction.y > 0)
			{
				_workerFacade.GetViewController().SetDirection(eDirection.TopRight);
			}
			else if (direction.x < 0 && direction.y <= 0)
			{
				_workerFacade.GetViewController().SetDirection(eDirection.BottomLeft);
			}
			else if (direction.x < 0 && direction.y > 0)
			{
				_workerFacade.GetViewController().SetDirection(eDirection.TopLeft);
			}
			else
			{
				_workerFacade.GetViewController().SetDirection(eDirection.BottomRight);
			}
		}

		public void SetState(EAIAnimationState workerAnimationState)
		{
			// Reapplying the current state is skipped, so the animator and audio calls happen only
			// on a real change.
			if (_currentState != workerAnimationState)
			{
				// Only Moving gives speed 1; every other state gives 0, which stops move audio in
				// SetSpeed.
				SetSpeed(workerAnimationState == EAIAnimationState.Moving ? 1 : 0);
				SetWorking(workerAnimationState == EAIAnimationState.Working);
				SetDancing(workerAnimationState == EAIAnimationState.Dancing);
				_currentState = workerAnimationState;
			}
		}

		public EAIAnimationState GetState()
		{
			return _currentState;
		}

		public void SetSpeedMultiplier(float i)
		{
			foreach (var animator in _animators)
			{
				animator.speed = i;
			}

			// Kept so OnGamePauseChanged can restore this speed when the pause ends.
			_speedMultiplier = i;
		}

		public void SetMoveType(float moveType)
		{
			foreach (var animator in _animators)
			{
				animator.SetFloat(_moveTypeHash, moveType);
			}
		}

		public void SetIgnorePause(bool flag)
		{
			_ignorePause = flag;
		}

		public void Dispose()
		{
			_animatorEventListener.AnimationEvent -= OnAnimationEvent;
			_signalBus?.Unsubscribe<GamePauseChangedSignal>(OnGamePauseChanged);
		}

		public void Initialize()
		{
			_animatorEventListener.AnimationEvent += OnAnimationEvent;
			_signalBus?.Subscribe<GamePauseChangedSignal>(OnGamePauseChanged);
		}

		public void Tick()
		{
			// Only Moving updates facing here; other states keep the facing they last set, such as
			// Bottom while dancing.
			switch (_currentState)
			{
				case EAIAnimationState.Moving:
					var velocity = _workerMovementController.GetMoveVector();
					SetDirection(velocity);
					break;
			}
		}

		private void SetDancing(bool flag)
		{
			if (flag)
			{
				_workerFacade.GetViewController().SetDirection(eDirection.Bottom);
			}

			foreach (var animator in _animators)
			{
				animator.SetBool(_dancingHash, flag);
			}
		}

		public void SetWorking(bool flag)
		{
			foreach (var animator in _animators)
			{
				animator.SetBool(_workingHash, flag);
			}
		}

		public void SetSpeed(float speed)
		{
			foreach (var animator in _animators)
			{
				animator.SetFloat(_speedHash, speed);
			}

			// Speeds below 0.01 count as standing still for move audio.
			if (speed < 0.01f)
			{
				_workerFacade.StopMoveAudio();
			}
			else
			{
				_workerFacade.PlayMoveAudio();
			}
		}

		private void OnAnimationEvent(object sender, string e)
		{
			var assignedTask = _workerModel.GetCurrentTask();

			// Only the first worker assigned to the task, and only while Working, forwards the
			// event, so other workers on the same task do not pass theirs on.
			if (assignedTask != null && assignedTask.IsFirstWorkerAssigned(_workerFacade) && _currentState == EAIAnimationState.Working)
			{
				var assignedTarget = assignedTask.GetTarget() as Interactable.Interfaces.IInteractableTarget;

				assignedTarget?.OnInteractionProcessed(e);
			}
		}

		private void OnGamePauseChanged(GamePauseChangedSignal signal)
		{
			// With the flag set, pausing leaves animator speed untouched.
			if (_ignorePause)
			{
				return;
			}

			foreach (var animator in _animators)
			{
				// Pause gives speed 0; unpause restores the last multiplier rather than 1.
				animator.speed = signal.Flag ? 0 : _speedMultiplier;
			}
		}

		private readonly int _dancingHash = Animator.StringToHash("dancing");

		private readonly int _interactTypeHash = Animator.StringToHash("action_idx");
		private readonly int _moveTypeHash = Animator.StringToHash("move_type");
		private readonly int _speedHash = Animator.StringToHash("speed");
		private readonly int _welcomeHash = Animator.StringToHash("hello");
		private readonly int _workingHash = Animator.StringToHash("action");
		private readonly WorkerAnimatorEventListener _animatorEventListener;

		private readonly Animator[] _animators;
		private readonly SignalBus _signalBus;
		private readonly WorkerModel _workerModel;

		private readonly WorkerMovementController _workerMovementController;
		private EAIAnimationState _currentState = EAIAnimationState.Staying;
		private bool _ignorePause;
		private float _speedMultiplier = 1;
	}
}
