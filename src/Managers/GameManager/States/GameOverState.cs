using Game.Managers.SaveManager.Interfaces;
using Zenject;

namespace Game.Managers.GameManager.States
{
    /// <summary>
    /// Entered when a level is lost (time out, or the extra-time offer declined). Each entry adds
    /// one fail to the saved count of the current level, which LevelSettingsManager reads back
    /// as LevelSettings.FailCount. The fail window is shown by whoever changes to this state, and
    /// extra time bought afterwards may return the game to Gameplay.
    /// </summary>
    public class GameOverState : GameStateEntity
    {
        private readonly ISaveManager _saveManager;

        public GameOverState(ISaveManager saveManager)
        {
            _saveManager = saveManager;
        }

        public override void Start()
        {
            var storage = _saveManager.GetActiveStorage();
            storage.IncreaseFailLevelCount(storage.GetCurrentLevel());
        }

        [System.Serializable]
        public class Settings
        {
        }

        public class Factory : PlaceholderFactory<GameOverState>
        {
        }
    }
}
