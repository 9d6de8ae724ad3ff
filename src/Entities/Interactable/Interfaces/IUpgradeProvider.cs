/*
 * Upgrade state: advance it, read the maximum, and set the start and maximum state by number.
 */
namespace Game.Entities.Interactable.Interfaces {
    public interface IUpgradeProvider {

        void UpdateState();
        int GetMaxState();
        void SetStartState(int number);
        void SetMaxState(int number);
    }
}
