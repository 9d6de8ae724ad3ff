/*
 * Signal that carries the hammer bonus target as an IHammerBonusProvider.
 */
using Game.Entities.Interactable.Interfaces;

namespace Game.Managers.BonusManager.Signals
{
    public class HammerBonusApplied
    {
        public IHammerBonusProvider Target;
    }
}
