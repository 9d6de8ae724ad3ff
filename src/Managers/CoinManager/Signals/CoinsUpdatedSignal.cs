/*
 * Carries the coin total after a change to signal subscribers.
 */
namespace Game.Managers.CoinManager.Signals
{
    public class CoinsUpdatedSignal
    {
        public int Count;
    }
}
