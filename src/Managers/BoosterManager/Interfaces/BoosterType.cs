/*
 * Serializable booster kinds. None is 0, which makes it the default value.
 */
namespace Game.Managers.BoosterManager.Interfaces {
    [System.Serializable]
    public enum BoosterType {
        None,
        Acceleration,
        StartPack,
        UpgradeBuildings,
        FullEnegre,
        AdditionalResource
    }
}
