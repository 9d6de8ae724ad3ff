/*
 * Base task that the controller drives. Start and Stop toggle the running flag the controller
 * checks before starting a task, so overrides must call the base. By default Tick finishes at
 * once, LastTime reports 10 and events are ignored.
 */
using Game.Systems.AISystem.Interfaces;
using UnityEngine;

namespace Game.Systems.AISystem
{
    public class AITask : IAITask
    {
        private bool _isRunning = false;
        
        public virtual void Start(IAIFacade aiFacade)
        {
            _isRunning = true;
        }

        public virtual void Stop(IAIFacade aiFacade)
        {
            _isRunning = false;
        }
        
        public virtual bool Tick(IAIFacade aiFacade)
        {
            return true;
        }

        public bool IsRunning()
        {
            return _isRunning;
        }

        public virtual float LastTime()
        {
            return 10;
        }
        
        public virtual void SendEvent(string ev)
        {
        }
    }
}
