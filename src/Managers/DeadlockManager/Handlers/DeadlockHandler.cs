/*
 * Responds to a reported deadlock by pushing the resources the blocked target needs. It subscribes
 * to DeadlockSignal in Initialize and unsubscribes in Dispose; the container calls both because
 * the installer binds its interfaces.
 */
using System;
using Game.Helpers;
using Game.Managers.DeadlockManager.Signals;
using Game.Managers.InteractableManager;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.DeadlockManager.Handlers
{
    public class DeadlockHandler: IInitializable, IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly InteractableManager.InteractableManager _interactableManager;
        private readonly ResourceManager.ResourceManager _resourceManager;
        private readonly TaskManager.TaskManager _taskManager;

        public DeadlockHandler(SignalBus signalBus,
            InteractableManager.InteractableManager interactableManager,
            TaskManager.TaskManager taskManager,
            ResourceManager.ResourceManager resourceManager)
        {
            _signalBus = signalBus;
            _interactableManager = interactableManager;
            _taskManager = taskManager;
            _resourceManager = resourceManager;
        }
        
        public void Dispose()
        {
            // Unsubscribing here stops the handler from running after its container is torn down.
            _signalBus?.Unsubscribe<DeadlockSignal>(OnDeadlock);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<DeadlockSignal>(OnDeadlock);
        }

        private void OnDeadlock(DeadlockSignal signal)
        {
            // A signal without a target is ignored.
            if (signal.DeadlockTarget != null)
            {
                Debug.Log("Deadlock founded, pushing resources.");
                // Passes the target's required resource stack through
                // GetNecessaryResourceStackToComplete and pushes the stack that call returns.
                _resourceManager.Push(_resourceManager.GetNecessaryResourceStackToComplete(
                    ((ITaskTarget) signal.DeadlockTarget).GetRequireResourceStack()));
            }
        }
    }
}
