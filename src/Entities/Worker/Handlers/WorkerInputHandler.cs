/*
 * Lets the player start dragging a worker and keeps its collider enabled only while droppable
 * targets exist. Construct receives the managers by method injection. Initialize subscribes to
 * input and game-state signals and runs an immediate collider check, and Dispose removes the same
 * subscriptions.
 */
using System;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker.Signals;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.InteractableManager;
using Game.Managers.SaveManager;
using Game.UI.Windows;
using Game.UI.Windows.TutorialWindow;
using Sirenix.Utilities;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker.Handlers
{
	public class WorkerInputHandler: IInitializable, IDisposable
	{
		[Inject]
		public void Construct(GameManager gameManager, GamePauseManager gamePauseManager, SignalBus signalBus, WorkerFacade workerFacade, InteractableManager interactableManager, WindowManager windowManager)
		{
			_gameManager = gameManager;
			_gamePauseManager = gamePauseManager;
			_interactableManager = interactableManager;
			_signalBus = signalBus;
			_workerFacade = workerFacade;
			_windowManager = windowManager;
		}

		public void Initialize()
		{
			_signalBus.Subscribe<InputOverSignal>(OnInputOver);
			_signalBus.Subscribe<InputOutSignal>(OnInputOut);
			_signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
			_signalBus.Subscribe<DroppableTargetCreatedSignal>(CheckDroppableTargets);
			// The immediate check covers targets created before this subscription existed.
			CheckDroppableTargets();
		}

		public void Dispose()
		{
			_signalBus.Unsubscribe<InputOverSignal>(OnInputOver);
			_signalBus.Unsubscribe<InputOutSignal>(OnInputOut);
			_signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
			_signalBus.Unsubscribe<DroppableTargetCreatedSignal>(CheckDroppableTargets);
		}

		public void OnInputOver(InputOverSignal signal)
		{
			// && binds tighter than ||, so this reads: (PreGameplay or Gameplay, and not paused)
			// or the tutorial window is showing, which allows dragging even during a pause.
			if ((_gameManager.GetCurrentState() == GameState.PreGameplay || _gameManager.GetCurrentState() == GameState.Gameplay) && !_gamePauseManager.IsPaused() || _windowManager.GetWindow<TutorialWindow>().IsShowing())
			{
				// Only a pointer over this worker's own GameObject, while the worker is not busy,
				// starts a drag from its current position.
				if (signal.GameObject == _workerFacade.GetGameObject() && !_workerFacade.WorkerModel.GetWorkerState().IsBusy())
				{
					_lastPosition = _workerFacade.GetGameObject().transform.position;
					_workerFacade.WorkerController.DragAndDrop(_lastPosition);
				}
			}
		}

		public void OnInputOut(InputOutSignal signal)
		{
		}

		public void OnGameStateChanged(GameStateChangedSignal signal)
		{
			if (signal.NewGameState == GameState.PreGameplay)
			{
				CheckDroppableTargets();
			}
		}

		private void CheckDroppableTargets()
		{
			// Unity's bool conversion skips a null or destroyed collider; otherwise the collider
			// is on exactly when the interactable manager reports droppable targets.
			if (_workerFacade.GetCollider())
			{
				_workerFacade.GetCollider().enabled = _interactableManager.IsDroppableTargets();
			}
		}

		private GameManager _gameManager;
		private GamePauseManager _gamePauseManager;
		private InteractableManager _interactableManager;
		private SignalBus _signalBus;
		private WorkerFacade _workerFacade;
		private Vector3 _lastPosition;
		private WindowManager _windowManager;
	}
}
