/*
 * Level-pack contract covering scene lookup and a Unity AsyncOperation for loading, per-level and
 * all-pack loading that return ECheckingPackState, and saving settings. It also inherits
 * GetLevelSettings from ILevelSettingsProvider.
 */
using Game.Managers.LevelSettingsManager;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Managers.PackManager.Interfaces {
    public interface IPackCollector: ILevelSettingsProvider {
        AsyncOperation GetCurrentScene(string sceneName);
            
        bool ContainsScene(string sceneName);
        
        bool IsLoadedCurrentLevelPack();

        ECheckingPackState TryLoadNextLevelPack();
        
        ECheckingPackState TryLoadLevelPack(int level);

        bool IsLoadedAllLevelPacks();

        bool IsLoadingAllLevelPacks();
        
        void LoadAllLevelPacks();

        void SaveSettings();
    }
}
