/*
 * Carries the new star total that StarManager fires after each change.
 */
namespace Game.Managers.StarManager.Signals
{
    public class StarsUpdatedSignal
    {
        public int Count;
    }
}
