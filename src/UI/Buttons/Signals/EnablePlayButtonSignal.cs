/*
 * Signal payload carrying one boolean flag for its handlers.
 */
namespace Game.UI.Buttons.Signals
{
    public class EnablePlayButtonSignal
    {
        public bool Flag;
    }
}
