/*
 * Single query telling whether the implementer ignores the hammer bonus.
 */
namespace Game.Entities.Interactable.Interfaces {
    public interface IIgnoreBonusProvider {
        bool IsIgnoreHammerBonus();
    }
}
