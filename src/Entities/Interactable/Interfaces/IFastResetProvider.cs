/*
 * Contract for a Reset action plus the IsAviabilityReset boolean query.
 */
namespace Game.Entities.Interactable.Interfaces {
    public interface IFastResetProvider {
        void Reset();

        bool IsAviabilityReset();
    }
}
