/*
 * Runs a supplied action on the worker once, at Start, and finishes on the first tick. Because
 * LastTime is 0 it adds nothing to the controller's summed time, and the controller moves on to
 * the next task within the same frame.
 */
using System;
using Game.Systems.AISystem.Interfaces;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
    public class AIFunctionTask : AITask
    {
        private readonly Action<IAIFacade> _action;

        public AIFunctionTask(Action<IAIFacade> action)
        {
            _action = action;
        }
        
        public override void Start(IAIFacade aiFacade)
        {
            base.Start(aiFacade);
            _action.Invoke(aiFacade);
        }

        public override bool Tick(IAIFacade aiFacade)
        {
            return true;
        }

        public override float LastTime()
        {
            return 0;
        }
        
        public class Factory : PlaceholderFactory<Action<IAIFacade>, AIFunctionTask>
        {
        }
    }
}
