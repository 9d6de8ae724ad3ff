/*
 * Payloads for starting, stopping and re-speeding a state's production. Value is the starting
 * timeout on start and the new speed on a speed change.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;

namespace Game.UI.ProducingBar.Signals
{
    public class ProducingSpeedChangedSignal
    {
        public BaseState State;
        public float Value;
    }
    
    public class ProducingStartSignal
    {
        public BaseState State;
        public float Value;
        public float Speed;
    }
    
    public class ProducingStopSignal
    {
        public BaseState State;
    }

}
