/*
 * Spawns an EGameItem at a position with a count and returns the GameItemEntity; it also despawns
 * an item.
 */
using Game.Entities.GameItem;
using UnityEngine;

namespace Game.Managers.GameItemManager {
    public interface IGameItemSpawner {
        GameItemEntity SpawnItem(EGameItem item, Vector3 position, int count);

        void DespawnItem(GameItemEntity item);

    }
}
