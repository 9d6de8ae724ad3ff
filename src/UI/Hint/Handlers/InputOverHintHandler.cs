/*
 * Shows one hover hint at a time. When the pointer enters an object during unpaused gameplay, it
 * asks the hint manager for a Give hint for that object's hint provider, unless a task already
 * exists for the object, and remembers both the hint and the object. The hint is removed on
 * pointer exit, when the object is destroyed, when a task is created for it, or when its task
 * finishes. Task-creation failures on the tracked object only forget the hint and object, without
 * asking the manager to remove anything. Subscriptions made in Initialize are undone in Dispose.
 */
using System;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.InteractableManager.Signals;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Game.Managers.WorkerManager;
using Game.UI.Hint.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.Hint.Handlers
{
    public class InputOverHintHandler : IInitializable, IDisposable
    {
        private readonly Managers.GameManager.GameManager _gameManager;
        private readonly GamePauseManager _gamePauseManager;

        private readonly UIHintManager _hintManager;
        private readonly SignalBus _signalBus;
        private readonly TaskManager _taskManager;

        /// <summary>
        /// The object and the hint currently shown are set together and cleared together; both are
        /// null when no hover hint is tracked.
        /// </summary>
        private GameObject _currentGameObject;
        private UIHint _currentHint;

        public InputOverHintHandler(UIHintManager hintManager, TaskManager taskManager, SignalBus signalBus, Managers.GameManager.GameManager gameManager, GamePauseManager gamePauseManager)
        {
            _hintManager = hintManager;
            _taskManager = taskManager;
            _signalBus = signalBus;
            _gameManager = gameManager;
            _gamePauseManager = gamePauseManager;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<InputOverSignal>(OnInputOver);
            _signalBus?.Unsubscribe<InputOutSignal>(OnInputOut);
            _signalBus?.Unsubscribe<InteractableDestroyedSignal>(OnObjectDestroyed);
            _signalBus?.Unsubscribe<TaskStatusChangedSignal>(OnTaskStatusChanged);
            _signalBus?.Unsubscribe<TaskCreatedSignal>(OnTaskCreated);
            _signalBus?.Unsubscribe<TaskCreationFailedNotEnoughResourcesSignal>(OnTaskCreationFailedNotEnoughResources);
            _signalBus?.Unsubscribe<TaskCreationFailedNotEnoughFreeWorkersSignal>(OnTaskCreationFailedNotEnoughFreeWorkersSignal);
            _signalBus?.Unsubscribe<TaskCreationFailedNotEnoughWorkersSignal>(OnTaskCreationFailedNotEnoughWorkersSignal);
            _signalBus?.Unsubscribe<TaskCreationFailedPathBlockedSignal>(OnTaskCreationFailedPathBlockedSignal);
        }

        /// <summary>
        /// Only the Finished status matters, and only for a task whose target is the hovered
        /// object.
        /// </summary>
        private void OnTaskStatusChanged(TaskStatusChangedSignal obj)
        {
            if (obj.ETaskStatus == ETaskStatus.Finished)
                if (obj.Task.GetTarget().GetGameObject() == _currentGameObject)
                    OnInputOut(_currentGameObject);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<InputOverSignal>(OnInputOver);
            _signalBus?.Subscribe<InputOutSignal>(OnInputOut);
            _signalBus?.Subscribe<InteractableDestroyedSignal>(OnObjectDestroyed);
            _signalBus?.Subscribe<TaskStatusChangedSignal>(OnTaskStatusChanged);
            _signalBus?.Subscribe<TaskCreatedSignal>(OnTaskCreated);
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughResourcesSignal>(OnTaskCreationFailedNotEnoughResources);
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughFreeWorkersSignal>(OnTaskCreationFailedNotEnoughFreeWorkersSignal);
            _signalBus?.Subscribe<TaskCreationFailedNotEnoughWorkersSignal>(OnTaskCreationFailedNotEnoughWorkersSignal);
            _signalBus?.Subscribe<TaskCreationFailedPathBlockedSignal>(OnTaskCreationFailedPathBlockedSignal);
        }

        /// <summary>
        /// A destroyed hovered interactable removes the hint, so the hint is not left on an object
        /// that no longer exists.
        /// </summary>
        private void OnObjectDestroyed(InteractableDestroyedSignal obj)
        {
            if (obj.InteractableTarget.GetGameObject() == _currentGameObject)
                OnInputOut(_currentGameObject);
        }

        /// <summary>
        /// Clears tracking without calling RemoveHint, so this handler no longer removes that hint
        /// on pointer exit; the three handlers below do the same for their own failures.
        /// </summary>
        private void OnTaskCreationFailedPathBlockedSignal(TaskCreationFailedPathBlockedSignal signal)
        {
            if (signal.TaskTarget.GetGameObject() == _currentGameObject)
            {
                _currentHint = null;
                _currentGameObject = null;
            }
        }

        private void OnTaskCreationFailedNotEnoughWorkersSignal(TaskCreationFailedNotEnoughWorkersSignal signal)
        {
            if (signal.TaskTarget.GetGameObject() == _currentGameObject)
            {
                _currentHint = null;
                _currentGameObject = null;
            }
        }

        private void OnTaskCreationFailedNotEnoughFreeWorkersSignal(TaskCreationFailedNotEnoughFreeWorkersSignal signal)
        {
            if (signal.TaskTarget.GetGameObject() == _currentGameObject)
            {
                _currentHint = null;
                _currentGameObject = null;
            }
        }

        private void OnTaskCreationFailedNotEnoughResources(TaskCreationFailedNotEnoughResourcesSignal signal)
        {
            if (signal.TaskTarget.GetGameObject() == _currentGameObject)
            {
                _currentHint = null;
                _currentGameObject = null;
            }
        }

        /// <summary>
        /// Creating a task on the hovered object removes its Give hint at once.
        /// </summary>
        private void OnTaskCreated(TaskCreatedSignal signal)
        {
            if (signal.Task.GetTarget().GetGameObject() == _currentGameObject)
                OnInputOut(_currentGameObject);
        }

        private void OnInputOut(InputOutSignal signal)
        {
            OnInputOut(signal.GameObject);
        }

        /// <summary>
        /// Ignores which object is passed: any InputOutSignal removes the tracked hint, whatever
        /// object it names. Does nothing when no hint is tracked.
        /// </summary>
        private void OnInputOut(GameObject obj)
        {
            if (_currentHint != null)
            {
                _hintManager.RemoveHint(_currentHint);
                _currentHint = null;
                _currentGameObject = null;
            }
        }

        /// <summary>
        /// Both the Gameplay state and an unpaused game are required; otherwise the signal is
        /// ignored and any current hint is kept.
        /// </summary>
        private void OnInputOver(InputOverSignal signal)
        {
            if (_gameManager.GetCurrentState() == GameState.Gameplay && !_gamePauseManager.IsPaused())
            {
                ITaskTarget selectedTaskTarget = signal.GameObject.GetComponent<ITaskTarget>();
                IInteractableTarget interactableTarget = selectedTaskTarget as IInteractableTarget;
                // A task target whose light is unavailable ends handling here, leaving any
                // existing hint in place.
                if (selectedTaskTarget != null && !interactableTarget.IsLightAvailable())
                    return;

                // With no task target, or no task yet for it, the previous hint is replaced. When
                // a task already exists, the else branch removes any hint and shows none.
                if (selectedTaskTarget == null || _taskManager.GetTaskForTarget(selectedTaskTarget) == null)
                {
                    if (_currentHint != null)
                    {
                        _hintManager.RemoveHint(_currentHint);
                        _currentHint = null;
                        _currentGameObject = null;
                    }

                    IHintProvider hintProvider = signal.GameObject.GetComponent<IHintProvider>();
                    // A Give hint is shown only for a non-worker whose provider is currently
                    // showing hints and whose target, if it has one, is interactable. The provider
                    // must also have either no active hint or an ErrorNeedFood hint, so any other
                    // active hint, such as an error hint, blocks it.
                    if (signal.GameObject.GetComponent<IWorker>() == null && hintProvider != null && hintProvider.IsShowingHint() && (interactableTarget == null || interactableTarget.IsInteractable()) && (_hintManager.GetActiveHint(hintProvider) == null || _hintManager.GetActiveHint(hintProvider).GetHintType() == UIHint.UIHintType.ErrorNeedFood))
                    {
                        UIHint hint = _hintManager.GetHint(hintProvider, UIHint.UIHintType.Give);
                        hintProvider.OnHintShown(hint);
                        _currentHint = hint;
                        _currentGameObject = signal.GameObject;
                    }
                }
                else
                {
                    if (_currentHint != null)
                    {
                        _hintManager.RemoveHint(_currentHint);
                    }

                    _currentHint = null;
                    _currentGameObject = null;
                }
            }
        }
    }
}
