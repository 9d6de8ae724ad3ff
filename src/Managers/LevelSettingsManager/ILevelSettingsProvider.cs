/*
 * Fetches the LevelSettings for a level number through a callback.
 */
using System;

namespace Game.Managers.LevelSettingsManager {
    public interface ILevelSettingsProvider {
        void GetLevelSettings(int level, Action<LevelSettings> callback );
    }
}
