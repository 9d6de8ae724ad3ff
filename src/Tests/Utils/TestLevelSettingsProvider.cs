using System;
using Game.Managers.LevelSettingsManager;
using ModestTree;

namespace Game.Tests.Utils
{
    /// <summary>
    /// Test helper class. Allows to get levelSettings from any place we need.
    /// </summary>
    public class TestLevelSettingsProvider : ILevelSettingsProvider
    {
        private LevelSettings _levelSettings;

        /// <summary>
        /// The level argument is ignored. The callback runs synchronously with the stored settings.
        /// </summary>
        public void GetLevelSettings(int level, Action<LevelSettings> callback)
        {
            Assert.IsNotNull(_levelSettings, "Call SetProvidedLevelSettings() first.");
            callback(_levelSettings);
        }

        public void SetProvidedLevelSettings(LevelSettings levelSettings)
        {
            _levelSettings = levelSettings;
        }
    }
}
