/*
 * Two queries on whether a blocked path will be unblocked, in general or during gameplay.
 */
namespace Game.Entities.Interactable.Interfaces {
    public interface IPathBlockedProvider {
        bool IsPathWillUnblocked();

        bool IsPathWillBeUnlockedDuringGameplay();
    }
}
