/*
 * Signal with no data; the firing itself is the whole message.
 */
using Game.Managers.BonusManager.Interfaces;

namespace Game.Managers.BonusManager.Signals
{
    public class BonusCountChangedSignal
    {
    }
}
