/*
 * Carries a totem type and the amount to add to that type's multiplier.
 */
using Game.Entities.Enums;

namespace Game.Managers.TotemManager.Signals
{
    public class TotemEffectStartedSignal
    {
        public ETotemType TotemType;
        public float Value;
    }
}
