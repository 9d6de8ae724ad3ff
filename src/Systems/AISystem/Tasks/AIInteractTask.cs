/*
 * Works on a target for a set time, counting down faster or slower by the task's total speed
 * multiplier. The multiplier is read at Start and refreshed whenever a SpeedInteractUpdatedSignal
 * arrives. Reaching zero reports the target finished with 1; any Stop before that reports it
 * cancelled instead. Subscribing and unsubscribing are skipped when no SignalBus was injected.
 */
using Game.Entities.Interactable;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker.Signals;
using Game.Managers.TaskManager;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
    public class AIInteractTask : AITask
    {
        private readonly float _interactionType;
        private readonly IInteractableTarget _target;
        private readonly IAIFacade _facade;
        
        private float _multiplier;
        private float _timeout;
        /// <summary>
        /// Reset at each Start and set only when the countdown runs out, telling Stop to skip the
        /// cancel call.
        /// </summary>
        private bool _normalStop;

        private Task _task;

        [Inject]
        private SignalBus _signalBus;
        
        public AIInteractTask(float timeout, float interactionType, IInteractableTarget target, IAIFacade facade,
            Task task)
        {
            _timeout = timeout;
            _interactionType = interactionType;
            _target = target;
            _multiplier = 1f;
            _task = task;
            _facade = facade;
        }

        public override void Start(IAIFacade aiFacade)
        {
            _signalBus?.Subscribe<SpeedInteractUpdatedSignal>(OnSpeedInteractUpdated);
            
            _multiplier = _task.GetTotalMultiplier();
            
            base.Start(aiFacade);
            _normalStop = false;
            aiFacade.GetAnimationController().SetDirection(_target.GetGameObject().transform.position - aiFacade.GetViewController().GetPosition());
            aiFacade.GetAnimationController().SetState(EAIAnimationState.Working);
            aiFacade.GetAnimationController().SetInteractAnimation(_interactionType);
            _target.OnInteractionStarted();
        }

        public override bool Tick(IAIFacade aiFacade)
        {
            // Example: a timeout of 3 with multiplier 1.5 drops by 0.03 per 0.02 s frame and ends
            // after about 2 s. A multiplier of 0 stops the countdown.
            _timeout -= Time.deltaTime*_multiplier;
            if (_timeout < 0)
            {
                _normalStop = true;
                _target.OnInteractionFinished(1);
                return true;
            }
            return false;
        }

        public override void Stop(IAIFacade aiFacade)
        {
            if (!_normalStop)
            {
                _target.OnInteractionCancelled();
            }
            
            _signalBus?.Unsubscribe<SpeedInteractUpdatedSignal>(OnSpeedInteractUpdated);
            
            base.Stop(aiFacade);
            
            aiFacade.GetAnimationController().SetState(EAIAnimationState.Staying);
        }

        public override float LastTime()
        {
            // Remaining seconds at the current speed: 3 left at multiplier 1.5 gives 2, and a
            // positive timeout over a multiplier of 0 gives infinity.
            return _timeout / _multiplier;
        }

        public void OnSpeedInteractUpdated(SpeedInteractUpdatedSignal signal)
        {
            _multiplier = _task.GetTotalMultiplier();
        }
        
        public class Factory : PlaceholderFactory<float, float, IInteractableTarget, IAIFacade, Task, AIInteractTask>
        {
        }
    }
}
