/*
 * Names an applied booster type, which BoosterHandler records once.
 */
using Game.Managers.BoosterManager.Interfaces;

namespace Game.Managers.BoosterManager.Signals
{
    public class BoosterAppliedSignal
    {
        public BoosterType BoosterType;
    }
}
