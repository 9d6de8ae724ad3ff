namespace Game.UI.Hint.Signals
{
    /// <summary>
    /// Marker signal with no data: every hint on screen fades out and goes back to its pool.
    /// </summary>
    public class HideAllHintSignal
    {
    }
}
