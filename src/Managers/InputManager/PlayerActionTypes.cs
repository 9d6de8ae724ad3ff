/*
 * Player action kinds: face buttons, bumpers, triggers, directions and named commands such as
 * Pause or LevelSkip. Accept is 0 and is therefore the default.
 */
namespace Game.Managers.InputManager {
    public enum PlayerActionTypes {
        Accept,
        Square,
        LeftBumper,
        LeftTrigger,
        RightBumper,
        RightTrigger,
        Triangle,
        Down,
        Left,
        Reject,
        Right,
        Up,
        Options,
        Start,
        Menu,
        Dialog,
        Back,
        Restart,
        Settings,
        Pause,
        Exit,
        LevelSkip,
        Zoom
    }
}
