/*
 * Pack check outcomes: Load, Complete or None. Load is 0, the default.
 */
namespace Game.Managers.PackManager.Interfaces {
    public enum ECheckingPackState {
        Load,
        Complete,
        None
    }
}
