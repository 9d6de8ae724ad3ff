/*
 * Save-storage management. Storages are created, removed and activated either by file name or by
 * display name; lookups return references or ISaveStorage instances, the active and common
 * storages are fetched separately, and Save takes no arguments.
 */
namespace Game.Managers.SaveManager.Interfaces {
    public interface ISaveManager {
        SaveStorageReference CreateStorage(string displayName);

        SaveStorageReference CreateStorage(string displayName, string fileName);

        void RemoveStorage(string fileName);

        void RemoveStorageToDisplayName(string displayName);

        void SetActiveStorage(string fileName);

        void SetActiveStorageToName(string displayName);

        SaveStorageReference[] GetAvailableStorageReferences();

        ISaveStorage GetByNameStorageReferences(string name);

        ISaveStorage GetActiveStorage();

        SaveStorageReference GetActiveStorageReference();

        ISaveStorage GetCommonStorage();

        void Save();
        
    }
}
