/*
 * Asks the bonus whose type matches this field to become active.
 */
using Game.Managers.BonusManager.Interfaces;

namespace Game.Managers.BonusManager.Signals
{
    public class StartBonusSignal
    {
        public BonusType BonusType;
    }
}
