/*
 * Signal payload fired when a level pack starts loading, carrying its number.
 */
namespace Game.Managers.PackManager.Signals
{
    public class StartedLoadingLevelPackSignal
    {
        public int Number;
    }
}
