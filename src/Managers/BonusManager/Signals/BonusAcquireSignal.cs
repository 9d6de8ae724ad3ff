/*
 * Signal that carries only the type of the bonus being acquired.
 */
using Game.Managers.BonusManager.Interfaces;

namespace Game.Managers.BonusManager.Signals
{
    public class BonusAcquireSignal
    {
        public BonusType BonusType;
    }
}
