/*
 * Walks the worker to a fixed position through its movement controller and finishes once the
 * controller stops moving. Start issues the move before setting the moving animation and move
 * type.
 */
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
    public class AIMoveToPositionTask : AITask
    {
        private readonly bool _inclusive;
        /// <summary>
        /// Protected so subclasses can read the target and move type.
        /// </summary>
        protected readonly Vector3 _target;
        protected readonly float _moveType;

        public AIMoveToPositionTask(Vector3 target, float moveType, bool inclusive)
        {
            _target = target;
            _inclusive = inclusive;
            _moveType = moveType;
        }
        
        public override void Start(IAIFacade aiFacade)
        {
            base.Start(aiFacade);
            aiFacade.GetMovementController().MoveTo(_target, _inclusive);
            aiFacade.GetAnimationController().SetState(EAIAnimationState.Moving);
            aiFacade.GetAnimationController().SetMoveType(_moveType);
        }

        public override void Stop(IAIFacade aiFacade)
        {
            base.Stop(aiFacade);
            // Resetting here ends any unfinished movement when the task is stopped early; the
            // standing animation follows.
            aiFacade.GetMovementController().Reset();
            aiFacade.GetAnimationController().SetState(EAIAnimationState.Staying);
        }
        
        public override bool Tick(IAIFacade aiFacade)
        {
            return !aiFacade.GetMovementController().IsMoving();
        }
        
        public class Factory : PlaceholderFactory<Vector3, float, bool, AIMoveToPositionTask>
        {
        }
    }
}
