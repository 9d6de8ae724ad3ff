/*
 * Current life count broadcast, reported as int.MaxValue while lives are infinite.
 */
namespace Game.Managers.LifesManager.Signals
{
    public class LifesChangedSignal
    {
        public int Count;
    }
}
