/*
 * Fired by HammerBonus after a use is spent, carrying the bonus type.
 */
using Game.Managers.BonusManager.Interfaces;

namespace Game.Managers.BonusManager.Signals
{
    public class BonusSpentSignal
    {
        public BonusType BonusType;
    }
}
