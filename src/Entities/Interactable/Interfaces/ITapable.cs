/*
 * Single Tap action with no arguments.
 */
namespace Game.Entities.Interactable.Interfaces {
    public interface ITapable {
        void Tap();
    }
}
