/*
 * Single boolean query, IsDroppableState, which takes no arguments.
 */
namespace Game.Entities.Interactable.Interfaces {
    public interface IDroppableTarget {
        bool IsDroppableState();
    }
}
