/*
 * Select-state contract: block, unblock, query whether blocked, and advance to the next state.
 */
namespace Game.Entities.Interactable.Interfaces {
    public interface ISelectStateProvider {
        void Blocked();

        void Unblocked();

        bool IsBlocked();

        void NextState();

    }
}
