/*
 * Drives a worker's Animator components from its AI animation state. SetState turns a state into
 * speed, action and dancing parameters, a facing and triggers, and Tick keeps the facing in line
 * with the move vector while the worker walks. Pause signals freeze every animator at speed 0 and
 * later restore the stored multiplier, unless pausing is ignored. Animation events from
 * WorkerAnimatorEventListener go to the current task's interactable target while the worker is
 * working. Initialize subscribes to both sources, and Dispose removes those subscriptions.
 */
using System;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker.Interfaces;
using Game.Helpers;
using Game.Managers.GameManager.Signals;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker
{
    public class WorkerAnimationController : IInitializable, ITickable, IAIAnimationController, IDisposable
    {
        [Inject] protected WorkerFacade _workerFacade;
        private readonly WorkerAnimatorEventListener _animatorEventListener;
        /// <summary>
        /// Parameter names are hashed once, so the setters avoid string lookups on each call.
        /// </summary>
        private readonly int _dancingHash = Animator.StringToHash("dancing");
        protected readonly Animator[] _animators;
        private readonly int _interactTypeHash = Animator.StringToHash("action_idx");
        private readonly int _moveTypeHash = Animator.StringToHash("move_type");
        private readonly int _speedHash = Animator.StringToHash("speed");
        private readonly SignalBus _signalBus;
        private readonly int _welcomeHash = Animator.StringToHash("hello");
        private readonly int _workingHash = Animator.StringToHash("action");

        private readonly WorkerModel _workerModel;
        protected readonly WorkerMovementController _workerMovementController;
        protected EAIAnimationState _currentState;
        private bool _ignorePause;
        /// <summary>
        /// This is the last value passed to SetSpeedMultiplier. Resuming from a pause and
        /// SetIgnorePause restore animator speed to it.
        /// </summary>
        private float _speedMultiplier = 1f;

        [Inject]
        public WorkerAnimationController(WorkerMovementController workerMovementController, Animator[] animators,
                                         WorkerAnimatorEventListener animatorEventListener,
                                         SignalBus signalBus, WorkerModel workerModel)
        {
            _animators = animators;
            _animatorEventListener = animatorEventListener;
            _workerMovementController = workerMovementController;
            _signalBus = signalBus;
            _workerModel = workerModel;
        }

        /// <summary>
        /// Like the other parameter setters, this skips animators whose GameObject is inactive in
        /// the hierarchy.
        /// </summary>
        public void SetInteractAnimation(float interactAnimation)
        {
            foreach (var animator in _animators)
            {
                if (animator.gameObject.activeInHierarchy)
                {
                    animator.SetFloat(_interactTypeHash, interactAnimation);
                }
            }
        }

        /// <summary>
        /// Maps the vector onto four diagonal facings, and any case not matched falls through to
        /// BottomRight. Example: (0, 1), (1, 0) and (0, 0) all give BottomRight, while (-1, 0)
        /// gives BottomLeft.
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
            // Repeating the current state does nothing, so the Welcome trigger fires once each
            // time that state is entered, not on every call.
            if (_currentState != workerAnimationState)
            {
                // Speed is 1 only for Moving. Every other state, Homecoming included, sets 0,
                // which also stops the move audio in SetSpeed.
                SetSpeed(workerAnimationState == EAIAnimationState.Moving ? 1 : 0);
                SetWorking(workerAnimationState == EAIAnimationState.Working);
                SetDancing(workerAnimationState == EAIAnimationState.Dancing);

                if (workerAnimationState == EAIAnimationState.Welcome)
                {
                    _workerFacade.GetViewController().SetDirection(eDirection.Bottom);
                    // The trigger goes to every animator, active or not, unlike the setters that
                    // check activeInHierarchy.
                    _animators.ForEach(x => x.SetTrigger(_welcomeHash));
                }

                if (workerAnimationState == EAIAnimationState.Staying)
                {
                    _workerFacade.GetViewController().SetDirection(eDirection.Bottom);
                }

                _currentState = workerAnimationState;
            }
        }

        public EAIAnimationState GetState()
        {
            return _currentState;
        }

        /// <summary>
        /// Sets the speed of every animator, active or not, and stores the value for the pause
        /// handling.
        /// </summary>
        public void SetSpeedMultiplier(float i)
        {
            foreach (var animator in _animators)
            {
                animator.speed = i;
            }

            _speedMultiplier = i;
        }

        public void SetMoveType(float moveType)
        {
            foreach (var animator in _animators)
            {
                if (animator.gameObject.activeInHierarchy)
                {
                    animator.SetFloat(_moveTypeHash, moveType);
                }
            }
        }

        /// <summary>
        /// Setting the flag restores the stored speed at once. Clearing it leaves speeds as they
        /// are until the next pause signal.
        /// </summary>
        public void SetIgnorePause(bool flag)
        {
            _ignorePause = flag;
            if (flag)
            {
                foreach (var animator in _animators)
                {
                    animator.speed = _speedMultiplier;
                }
            }
        }

        public void Dispose()
        {
            _animatorEventListener.AnimationEvent -= OnAnimationEvent;
            // The SignalBus calls are null-conditional, so a controller built without a bus still
            // initializes and disposes.
            _signalBus?.Unsubscribe<GamePauseChangedSignal>(OnGamePauseChanged);
        }

        public virtual void Initialize()
        {
            _animatorEventListener.AnimationEvent += OnAnimationEvent;
            _signalBus?.Subscribe<GamePauseChangedSignal>(OnGamePauseChanged);
            // SetState changes nothing if _currentState already holds Staying.
            SetState(EAIAnimationState.Staying);
        }

        public virtual void Tick()
        {
            // Only the two moving states update the facing each frame; the other states set their
            // facing once, in SetState.
            switch (_currentState)
            {
                case EAIAnimationState.Moving:
                case EAIAnimationState.Homecoming:
                {
                    var moveVector = _workerMovementController.GetMoveVector();
                    SetDirection(moveVector);
                    break;
                }
                case EAIAnimationState.Interact:
                    break;
                case EAIAnimationState.Staying:
                    break;
                case EAIAnimationState.Working:
                    break;
                case EAIAnimationState.Dancing:
                    break;
                case EAIAnimationState.Welcome:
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
                if (animator.gameObject.activeInHierarchy)
                {
                    animator.SetBool(_dancingHash, flag);
                }
            }
        }

        public void SetWorking(bool flag)
        {
            foreach (var animator in _animators)
            {
                if (animator.gameObject.activeInHierarchy)
                {
                    animator.SetBool(_workingHash, flag);
                }
            }
        }

        public void SetSpeed(float speed)
        {
            foreach (var animator in _animators)
            {
                if (animator.gameObject.activeInHierarchy)
                {
                    animator.SetFloat(_speedHash, speed);
                }
            }

            // A speed below 0.01 counts as stopped and stops the move audio; any higher value
            // plays it.
            if (speed < 0.01f)
            {
                _workerFacade.StopMoveAudio();
            }
            else
            {
                _workerFacade.PlayMoveAudio();
            }
        }

        /// <summary>
        /// Passes the event string to the target's OnInteractionProcessed only when all of these
        /// hold: a current task exists, the state is Working, and this worker is the task's first
        /// worker or the task is Async. For a task that is not Async, a helper's events therefore
        /// never reach the target.
        /// </summary>
        private void OnAnimationEvent(object sender, string e)
        {
            var task = _workerModel.GetCurrentTask();

            if (task != null)
            {
                if (task.IsFirstWorkerAssigned(_workerFacade) || task.GetTaskType() == Game.Managers.TaskManager.ETaskType.Async)
                {
                    if (_currentState == EAIAnimationState.Working)
                        (task.GetTarget() as IInteractableTarget)?.OnInteractionProcessed(e);
                }
            }
        }

        private void OnGamePauseChanged(GamePauseChangedSignal signal)
        {
            if (_ignorePause) return;

            foreach (var animator in _animators)
            {
                // A true Flag freezes the animators at speed 0; false returns them to the last
                // multiplier.
                animator.speed = signal.Flag ? 0 : _speedMultiplier;
            }
        }
    }
}
