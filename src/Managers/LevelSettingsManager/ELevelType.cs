/*
 * Which level to use: current, previous or random.
 */
namespace Game.Managers.LevelSettingsManager {
    public enum ELevelType {
        Current,
        Previous,
        Random,
    }
}
