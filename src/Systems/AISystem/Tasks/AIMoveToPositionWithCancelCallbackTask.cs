/*
 * A move to a position, always inclusive, that calls a cancel callback when it is stopped while
 * the movement controller still has a nonzero move vector.
 */
using System;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
    public class AIMoveToPositionWithCancelCallbackTask : AIMoveToPositionTask
    {
        private Action<IAIFacade> _cancelCallback;
        
        public AIMoveToPositionWithCancelCallbackTask(Vector3 target, float moveType, Action<IAIFacade> cancelCallback) : base(target, moveType, true)
        {
            _cancelCallback = cancelCallback;
        }

        public override void Stop(IAIFacade aiFacade)
        {
            // Checked before base.Stop, which resets the movement controller and ends the move.
            if (aiFacade.GetMovementController().GetMoveVector() != Vector2.zero)
            {
                Debug.Log("callback");
            
                _cancelCallback(aiFacade);
            }

            
            base.Stop(aiFacade);
        }
        
        public new class Factory : PlaceholderFactory<Vector3, float, Action<IAIFacade>, AIMoveToPositionWithCancelCallbackTask>
        {
        }
    }
}
