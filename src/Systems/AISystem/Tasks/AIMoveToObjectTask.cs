/*
 * Walks the worker to a GameObject through its movement controller, with the moving animation and
 * the given move type. The inclusive flag is passed to the movement controller unchanged.
 */
using Game.Entities.Worker;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
    public class AIMoveToObjectTask : AITask
    {
        private readonly bool _inclusive;
        private readonly GameObject _target;
        private readonly float _moveType;

        public AIMoveToObjectTask(GameObject target, float moveType, bool inclusive)
        {
            _target = target;
            _inclusive = inclusive;
            _moveType = moveType;
        }
        
        public override void Start(IAIFacade aiFacade)
        {
            base.Start(aiFacade);
            aiFacade.GetAnimationController().SetState(EAIAnimationState.Moving);
            aiFacade.GetAnimationController().SetMoveType(_moveType);
            aiFacade.GetMovementController().MoveTo(_target, _inclusive);
        }

        public override void Stop(IAIFacade aiFacade)
        {
            base.Stop(aiFacade);
            // Stop resets the movement controller, so a move cut short by a controller reset halts
            // along with the task.
            aiFacade.GetMovementController().Reset();
            aiFacade.GetAnimationController().SetState(EAIAnimationState.Staying);
        }
        
        public override bool Tick(IAIFacade aiFacade)
        {
            // Finishes on the first tick where the movement controller is no longer moving.
            return !aiFacade.GetMovementController().IsMoving();
        }
        
        public class Factory : PlaceholderFactory<GameObject, float, bool, AIMoveToObjectTask>
        {
        }
    }
}
