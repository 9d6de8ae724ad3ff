/*
 * Works on a target, notifying it with "primary" every tick, until a supplied check reports
 * progress complete. Stop runs the check again. On completion it calls the success callback and
 * then reports the target finished with 1. Otherwise it calls the fail callback, which happens
 * only when Stop comes before completion, such as through a controller reset.
 */
using System;
using Game.Entities.Interactable;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.TaskManager;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
    public class AIInteractProgressPrimaryTask : AITask
    {
        public delegate bool CheckProgress();
        private CheckProgress _checkProgress;
        private readonly float _interactionType;
        private readonly IInteractableTarget _target;
        private Action<IAIFacade> _callbackSuccess;
        private Action<IAIFacade> _callbackFail;
        
        [Inject]
        private SignalBus _signalBus;
        
        public AIInteractProgressPrimaryTask(
            float interactionType, 
            IInteractableTarget target, 
            Action<IAIFacade> callbackSuccess, 
            Action<IAIFacade> callbackFail,
            CheckProgress checkProgress)
        {
            _callbackSuccess = callbackSuccess;
            _callbackFail = callbackFail;
            _checkProgress = checkProgress;
            _interactionType = interactionType;
            _target = target;
        }

        public override void Start(IAIFacade aiFacade)
        {
            base.Start(aiFacade);
            
            // Unlike AIInteractProgressOtherTask, there is no null check here, so the target's
            // GameObject must exist when the task starts.
            aiFacade.GetAnimationController().SetDirection(_target.GetGameObject().transform.position - aiFacade.GetViewController().GetPosition());
            
            aiFacade.GetAnimationController().SetState(EAIAnimationState.Working);
            aiFacade.GetAnimationController().SetInteractAnimation(_interactionType);
            _target.OnInteractionStarted();
        }

        public override bool Tick(IAIFacade aiFacade)
        {
            // The target is notified before the check, so the tick that completes progress also
            // notifies it.
            _target.OnInteractionProcessed("primary");
            return _checkProgress();
        }

        public override void Stop(IAIFacade aiFacade)
        {
            base.Stop(aiFacade);
            aiFacade.GetAnimationController().SetState(EAIAnimationState.Staying);
            if (_checkProgress())
            {
                _callbackSuccess(aiFacade);
                _target.OnInteractionFinished(1);
            }
            else
            {
                _callbackFail(aiFacade);
            }
        }
        
        public class Factory : PlaceholderFactory<float, IInteractableTarget, Action<IAIFacade>, Action<IAIFacade>, CheckProgress, AIInteractProgressPrimaryTask>
        {
        }
    }
}
