/*
 * Signal payload that carries the new developer-mode on or off value.
 */
namespace Game.Helpers.Signals
{
    public class DevModeChangedSignal
    {
        public bool Flag;
    }
}
