/*
 * Names the booster type whose count IncreaseBoosterCount raised.
 */
using Game.Managers.BoosterManager.Interfaces;

namespace Game.Managers.BoosterManager.Signals
{
    public class BoosterAcquireSignal
    {
        public BoosterType BoosterType;
    }
}
