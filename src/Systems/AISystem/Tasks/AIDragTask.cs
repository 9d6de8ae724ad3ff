/*
 * Lets the player drag a worker with the pointer. Start records the offset from pointer to worker,
 * subscribes to pointer move and release signals, announces the drag and lifts the worker to
 * Layer10. Each move signal places the worker at the pointer plus that offset, while Tick shrinks
 * the offset and finishes after release. Stop unsubscribes and restores the saved layer, so it
 * must run for the subscriptions to end.
 */
using System;
using Game.Entities;
using Game.Entities.Worker;
using Game.Entities.Worker.Signals;
using Game.Managers.InputManager;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.VirtualSortingSystem;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
    public class AIDragTask : AITask
    {
        private readonly SignalBus _signalBus;
        private readonly IAIFacade _workerFacade;
        private bool _cancelTask;
        private EVirtualLayer _lastLayer;
        private Vector2 _deltaPosition;
        private readonly IInputManager _inputManager;

        public AIDragTask(IAIFacade workerFacade, SignalBus signalBus, IInputManager inputManager)
        {
            _signalBus = signalBus;
            _workerFacade = workerFacade;
            _cancelTask = false;
            _inputManager = inputManager;
        }
        
        public override void Start(IAIFacade aiFacade)
        {
            base.Start(aiFacade);
            _workerFacade.GetAnimationController().SetState(EAIAnimationState.Dancing);
            aiFacade.GetViewController().SetVisibility(true);
            // Offset from pointer to worker, so the first move keeps the worker where it was
            // relative to the pointer.
            _deltaPosition = ((WorkerFacade) _workerFacade).GetGameObject().transform.position - _inputManager.GetPointerPosition();
            _signalBus.Subscribe<InputPreMovedSignal>(OnInputPreMoved);
            _signalBus.Subscribe<InputPreUpSignal>(OnInputPreUp);
            _signalBus.Fire(new WorkerDragedSignal {Facade = aiFacade});
            
            // The view controller must be a MapEntity for this cast; its previous layer is saved
            // here for Stop.
            var mapEntity = (MapEntity) _workerFacade.GetViewController();
            _lastLayer = mapEntity.Layer;
            mapEntity.Layer = EVirtualLayer.Layer10;
        }

        public override bool Tick(IAIFacade aiFacade)
        {
            // Shrinks per tick, not per second: an offset of length 1 drops to 0.8, then 0.64, and
            // after 21 ticks falls below 0.01 and stops shrinking. The worker thus eases in under
            // the pointer.
            if (_deltaPosition.magnitude > 0.01)
                _deltaPosition*=0.8f;
            return _cancelTask;
        }
        
        public override void Stop(IAIFacade aiFacade)
        {
            base.Stop(aiFacade);
            aiFacade.GetAnimationController().SetState(EAIAnimationState.Staying);
            _signalBus.Unsubscribe<InputPreMovedSignal>(OnInputPreMoved);
            _signalBus.Unsubscribe<InputPreUpSignal>(OnInputPreUp);
            ((MapEntity) _workerFacade.GetViewController()).Layer = _lastLayer;
        }

        public void OnInputPreUp(InputPreUpSignal signal)
        {
            // Release only raises the flag; the controller sees it on the next Tick and then calls
            // Stop.
            _cancelTask = true;
        }

        public void OnInputPreMoved(InputPreMovedSignal signal)
        {
            var z = ((WorkerFacade) _workerFacade).GetGameObject().transform.position.z;
            ((WorkerFacade) _workerFacade).GetGameObject().transform.position = Vector3.forward * z + (Vector3)(signal.CurrentPosition + _deltaPosition);
        }

        public class Factory : PlaceholderFactory<IAIFacade, AIDragTask>
        {
        }
    }
}
