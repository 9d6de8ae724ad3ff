/*
 * Game states with explicit numbers 0 to 15, so reordering the members keeps each value. Empty is
 * 0 and is the default.
 */
namespace Game.Managers.GameManager {
    public enum GameState {
        Empty = 0,
        Splash = 1,
        InitLoading = 2,
        Menu = 3,
        LevelLoading = 4,
        Map = 5,
        BoosterApplying = 6,
        PreGameplay = 7,
        Gameplay = 8,
        GameOver = 9,
        Victory = 10,
        Comics = 11,
        Cabinet = 12,
        Puzzle = 13,
        Title = 14,
        MenuTutorial = 15,

    }
}
