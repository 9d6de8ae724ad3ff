/*
 * Derives the player's current level number from the active save storage for analytics reports;
 * the coin and life getters return zero.
 */
using Game.Managers.LevelSettingsManager;
using Game.Managers.SaveManager.Interfaces;

namespace Game.Systems.AnalyticsSystem
{
    public class AnalyticsGlobalContext
    {
        private readonly ISaveManager _saveManager;
        
        public AnalyticsGlobalContext(ISaveManager saveManager)
        {
            _saveManager = saveManager;
        }

        public int GetCurrentLevel()
        {
            // The stored level is incremented unless the level type is Previous. A stored 4 with
            // Current gives 5, and with Previous gives 4.
            return _saveManager.GetActiveStorage().GetCurrentLevel() + (_saveManager.GetActiveStorage().GetTypeLevel() == ELevelType.Previous ? 0 : 1);
        }

        public int GetCoins()
        {
            return 0;
        }

        public int GetCoinsInItems()
        {
            return 0;
        }

        public int GetLifeCount()
        {
            return 0;
        }
    }
}
