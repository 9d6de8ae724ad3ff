/*
 * Signal payload types for application pause, game pause, difficulty changes and game state
 * transitions. A state change carries both the old and the new state.
 */
using Zenject;

namespace Game.Managers.GameManager.Signals
{
    public class ApplicationPauseSignal
    {
        public bool Flag;
    }

    public class GameDifficultyChangedSignal
    {
    }

    public class GamePauseChangedSignal
    {
        public bool Flag;
    }

    public class GameStateChangedSignal
    {
        public GameState NewGameState;
        public GameState OldGameState;
    }
}
