/*
 * Difficulty levels. Challenge is 0, which makes it the default.
 */
namespace Game.Managers.GameManager {
    public enum EGameDifficulty {
        Challenge, Hard, Relax
    }
}
