/*
 * Chest item kinds: coin, hammer, two boosters and life restore.
 */
namespace Game.Managers.ChestManager {
    public enum ChestSetItemType {
        Coin,
        Hammer,
        SpeedBooster,
        ResourceBooster,
        LifeRestore
    }
}
