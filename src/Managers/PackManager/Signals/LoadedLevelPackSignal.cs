/*
 * Signal payload fired when a level pack finishes loading, carrying its number.
 */
namespace Game.Managers.PackManager.Signals
{
    public class LoadedLevelPackSignal
    {
        public int Number;
    }
}
