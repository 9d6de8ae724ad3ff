/*
 * Pack loading: load or remove a LevelPack, read the download progress, and a loading flag.
 */
namespace Game.Managers.PackManager.Interfaces {
    public interface IPackLoader {
        void Load(LevelPack levelPack);
        void Remove (LevelPack levelPack);
        float GetDownloadProgress();
        bool IsLoading();
    }
}
