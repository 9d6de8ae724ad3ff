/*
 * Ends the active bonus of this type; HammerBonus spends one use.
 */
using Game.Managers.BonusManager.Interfaces;

namespace Game.Managers.BonusManager.Signals
{
    public class StopBonusSignal
    {
        public BonusType BonusType;
    }
}
