/*
 * Signal type carrying one bool, SignalState, to its subscribers.
 */
namespace Game.Entities.Interactable.Signals
{
    public class LightChangeSignal
    {
        public bool SignalState;
    }
}
