/*
 * Works on a target while a supplied check says progress is incomplete, notifying the target with
 * "other" each tick. It ends when progress completes or the target's GameObject is gone. Stop
 * calls the callback only when the task ends without completed progress and without having skipped
 * the work at Start.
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
    public class AIInteractProgressOtherTask : AITask
    {
        public delegate bool CheckProgress();
        private CheckProgress _checkProgress;
        private readonly float _interactionType;
        private readonly IInteractableTarget _target;
        private readonly IAIFacade _facade;
        private Action<IAIFacade> _callback;
        private bool _forceExit;
        
        [Inject]
        private SignalBus _signalBus;

        public AIInteractProgressOtherTask(
            float interactionType, 
            IInteractableTarget target, 
            Action<IAIFacade> callback,
            CheckProgress checkProgress)
        {
            _callback = callback;
            _checkProgress = checkProgress;
            _interactionType = interactionType;
            _target = target;
        }

        public override void Start(IAIFacade aiFacade)
        {
            base.Start(aiFacade);
            // Progress is already complete at start: the task is flagged to end on its first tick,
            // with no animation and no notice to the target, and Stop will skip the callback.
            if (_checkProgress())
            {
                _forceExit = true;
                return;
            }
            // Facing is skipped when the target's GameObject is gone, but the work animation still
            // starts.
            if (_target.GetGameObject() != null)
            {
                aiFacade.GetAnimationController().SetDirection(_target.GetGameObject().transform.position - aiFacade.GetViewController().GetPosition());
            }
            
            aiFacade.GetAnimationController().SetState(EAIAnimationState.Working);
            aiFacade.GetAnimationController().SetInteractAnimation(_interactionType);
            _target.OnInteractionStarted();
        }

        public override bool Tick(IAIFacade aiFacade)
        {
            // The progress check runs up to twice here and once more in Stop.
            if (_forceExit || _checkProgress() || _target.GetGameObject() == null)
            {
                return true;
            }
            _target.OnInteractionProcessed("other");
            return _checkProgress();
        }

        public override void Stop(IAIFacade aiFacade)
        {
            base.Stop(aiFacade);
            aiFacade.GetAnimationController().SetState(EAIAnimationState.Staying);
            // Reached, for example, when the target disappears mid-work or the controller is reset
            // before progress completes.
            if (!_checkProgress() && !_forceExit)
            {
                _callback(aiFacade);  
            }
        }
        
        public class Factory : PlaceholderFactory<float, IInteractableTarget, Action<IAIFacade>, CheckProgress, AIInteractProgressOtherTask>
        {
        }
    }
}
