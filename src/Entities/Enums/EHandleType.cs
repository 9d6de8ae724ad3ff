/*
 * Two handle types: a single tap or a drag-and-drop.
 */
namespace Game.Entities.Enums {
    public enum EHandleType {
        Tap,
        DragAndDrop,
    }
}
