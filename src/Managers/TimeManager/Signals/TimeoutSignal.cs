namespace Game.Managers.TimeManager.Signals
{
    /// <summary>
    /// Payload-free signal; TimeoutHandler reacts by ending gameplay and showing the fail window.
    /// </summary>
    public class TimeoutSignal { }
}
