/*
 * Keeps a registry of interactable targets, fed by creation and destruction signals. It fires
 * DroppableTargetCreatedSignal the first time a droppable target is registered. The droppable flag
 * is set once and never cleared, even after those targets are destroyed.
 */
using System;
using System.Collections.Generic;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.InteractableManager.Signals;
using Game.Entities.Worker.Signals;
using Zenject;

namespace Game.Managers.InteractableManager
{
    public class InteractableManager : IInitializable, IDisposable
    {
        private readonly SignalBus _signalBus;

        private readonly List<IInteractableTarget> _interactableTargets = new List<IInteractableTarget>();
        private bool _isDroppableTargets = false;

        public InteractableManager(SignalBus signalBus)
        {
            _signalBus = signalBus;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<InteractableCreatedSignal>(OnInteractableCreated);
            _signalBus?.Unsubscribe<InteractableDestroyedSignal>(OnInteractableDestroyed);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<InteractableCreatedSignal>(OnInteractableCreated);
            _signalBus?.Subscribe<InteractableDestroyedSignal>(OnInteractableDestroyed);
        }

        private void OnInteractableDestroyed(InteractableDestroyedSignal obj)
        {
            _interactableTargets.Remove(obj.InteractableTarget);
        }

        private void OnInteractableCreated(InteractableCreatedSignal obj)
        {
            // Duplicate creation signals are ignored, so each target appears once.
            if (_interactableTargets.Contains(obj.InteractableTarget)) return;
            _interactableTargets.Add(obj.InteractableTarget);

            // Because the flag stays set, this signal fires at most once per manager.
            if (obj.InteractableTarget is IDroppableTarget && _isDroppableTargets == false)
            {
                _isDroppableTargets = true;
                _signalBus?.Fire(new DroppableTargetCreatedSignal());
            }
        }
        
        /// <summary>
        /// Returns the live list, so callers see later registrations and removals.
        /// </summary>
        public IEnumerable<IInteractableTarget> GetInteractableTargets()
        {
            return _interactableTargets;
        }

        public bool IsDroppableTargets()
        {
            return _isDroppableTargets;
        }
    }
}
