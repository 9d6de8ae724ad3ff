/*
 * Signal that carries only a bonus type, for an update.
 */
using Game.Managers.BonusManager.Interfaces;

namespace Game.Managers.BonusManager.Signals
{
    public class UpdateBonusSignal
    {
        public BonusType BonusType;
    }
}
