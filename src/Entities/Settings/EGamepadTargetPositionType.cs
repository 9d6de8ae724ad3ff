/*
 * Four corner placements for a gamepad target.
 */
namespace Game.Entities.Settings {
    public enum EGamepadTargetPositionType {
        UpLeft,
        UpRight,
        DownLeft,
        DownRight,
    }
}
