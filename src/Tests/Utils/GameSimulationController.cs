/*
 * Drives an automated playthrough for tests. The bound input manager must be a TestInputManager,
 * and InjectSceneContext must run before Tick, because it resolves the scene's interactable, task
 * and resource managers and subscribes to the timeout signal. Each Tick clicks at most one
 * interactable target that passes every check, and the simulation counts as finished once the game
 * reaches Victory. On a timeout the fail promo window is hidden and the level time is raised, so
 * the run goes on. Dispose removes the timeout subscription.
 */
using System;
using System.Collections;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.InteractableManager;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.TimeManager.Signals;
using Game.UI.Windows;
using Game.UI.Windows.FailPromoWindow;
using Zenject;

namespace Game.Tests.Utils
{
    public class GameSimulationController : IGameSimulationController, IDisposable
    {
        private readonly GameManager _gameManager;
        private readonly SignalBus _signalBus;

        private readonly TestInputManager _inputManager;
        private readonly WindowManager _windowManager;
        
        private InteractableManager _interactableManager;
        private TaskManager _taskManager;
        private ResourceManager _resourceManager;

        public GameSimulationController(IInputManager inputManager, GameManager gameManager, SignalBus signalBus, WindowManager windowManager)
        {
            // The as cast gives null if a different IInputManager is bound, and the first click in
            // Tick would then throw.
            _inputManager = inputManager as TestInputManager;
            _gameManager = gameManager;
            _signalBus = signalBus;
            _windowManager = windowManager;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<TimeoutSignal>(OnTimeout);
        }
        
        public void InjectSceneContext(DiContainer sceneContainer)
        {
            _interactableManager = sceneContainer.Resolve<InteractableManager>();
            _taskManager = sceneContainer.Resolve<TaskManager>();
            _resourceManager = sceneContainer.Resolve<ResourceManager>();
            // Subscribing here rather than in the constructor ties the timeout handler to the
            // scene that was just resolved.
            _signalBus?.Subscribe<TimeoutSignal>(OnTimeout);
        }
        
        public bool IsSimulationFinished()
        {
            return _gameManager.GetCurrentState() == GameState.Victory;
        }

        /// <summary>
        /// There is no yield in the body, so this runs at once and returns null rather than an
        /// iterator.
        /// </summary>
        public IEnumerator Tick()
        {
            // Targets are checked in the order the manager returns them, and the break stops at
            // the first one clicked.
            foreach (var v in _interactableManager.GetInteractableTargets())
            {
                // Targets for which CheckTaskNotDuplicated returns false are skipped before the
                // cheaper state checks.
                if (_taskManager.CheckTaskNotDuplicated(v as ITaskTarget) == false)
                {
                    continue;
                }
                
                if (v.IsInteractable() == false || 
                    v.IsAvailable() == false || 
                    NeedCollectThisResource(v as IStateController) == false)
                {
                    continue;
                }

                // Check if worker is available
                var freeWorker = _taskManager.CheckFreeWorkerAvailable(v as ITaskTarget); 
                // An empty array means no worker can take the task, so clicking this target would
                // do nothing.
                if (freeWorker.Length < 1)
                {
                    continue;
                }

                // We can click this object
                _inputManager.Click(v.GetGameObject().transform.position);
                break;
            }

            return null;
        }
        
        /// <summary>
        /// Restoreable state can contain any resource, which is already limited, so
        /// collecting our resources makes no sense
        /// </summary>
        private bool NeedCollectThisResource(IStateController stateController)
        {
            // The target handed over from Tick must implement IStateController; a null here throws
            // on GetCurrentState.
            var restoreableState = stateController.GetCurrentState() as RestoreableState;
            if (restoreableState == null)
            {
                return true; // not restoreable state
            }

            var providedResources = restoreableState.GetProvidedResources();
            foreach (var resourceStack in providedResources)
            {
                // The threshold is strict: a stack whose resource count is 101 rejects the target,
                // while a count of exactly 100 lets the loop go on.
                if (_resourceManager.GetResourceCount(resourceStack.ResourceType) > 100)
                {
                    return false; // our resource is still in place
                }
            }
            
            return true;
        }
        
        private void OnTimeout()
        {
            _windowManager.Hide<FailPromoWindow>();
            // The level time is raised by 15, in whatever unit IncreaseLevelTimeSignal uses.
            _signalBus.Fire(new IncreaseLevelTimeSignal {Value = 15});
        }
    }
}
