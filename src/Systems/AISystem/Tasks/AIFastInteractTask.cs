/*
 * Plays a work animation facing a target until the target's ManyInteractState reports that the
 * interaction has ended. It re-applies the working state whenever that state reports a tap. Stop
 * always reports the interaction finished with 1, even if the task was cut short.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Managers.TaskManager;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
    public class AIFastInteractTask : AITask
    {
        private readonly float _interactionType;
        private readonly IInteractableTarget _target;
        private readonly ManyInteractState _state;

        public AIFastInteractTask(float interactionType, IInteractableTarget target)
        {
            _interactionType = interactionType;
            _target = target;
            // The state is captured once here. It is null unless the target is an IStateController
            // whose current state is a ManyInteractState.
            _state = (_target as IStateController)?.GetCurrentState() as ManyInteractState;
        }

        public override void Start(IAIFacade aiFacade)
        {
            base.Start(aiFacade);
            aiFacade.GetAnimationController().SetDirection(_target.GetGameObject().transform.position - aiFacade.GetViewController().GetPosition());
            aiFacade.GetAnimationController().SetState(EAIAnimationState.Working);
            aiFacade.GetAnimationController().SetInteractAnimation(_interactionType);
            _target.OnInteractionStarted();
        }

        public override bool Tick(IAIFacade aiFacade)
        {
            // A null or destroyed state skips the tap check.
            if (_state && _state.Tapping())
            {
                aiFacade.GetAnimationController().SetState(EAIAnimationState.Working);
            }
            // With no state, Tick keeps returning false, so the task stays at the head until the
            // controller is reset.
            return _state && _state.IsEndInteraction();
        }

        public override void Stop(IAIFacade aiFacade)
        {
            base.Stop(aiFacade);
            _target.OnInteractionFinished(1);
        }

        public override float LastTime()
        {
            // Any queue holding this task reports a summed time of at least float.MaxValue.
            return float.MaxValue;
        }

        public class Factory : PlaceholderFactory<float, IInteractableTarget, AIFastInteractTask>
        {
        }
    }
}
