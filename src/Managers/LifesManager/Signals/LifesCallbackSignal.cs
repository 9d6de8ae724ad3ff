/*
 * Empty request that makes LifesManager broadcast its current life count.
 */
namespace Game.Managers.LifesManager.Signals
{
    public class LifesCallbackSignal
    {
    }
}
