/*
 * Signal whose Value is the time IncreaseLevelTimeHandler adds over 100 frames.
 */
namespace Game.Managers.TimeManager.Signals
{
    public class IncreaseLevelTimeSignal
    {
        public float Value;
    }
}
