/*
 * Spawns and despawns game item entities through a shared prefab pool, choosing the prefab by
 * EGameItem. The constructor indexes the injected prefabs by the GameItem value on their
 * GameItemEntity component. Initialize warms the pool for each indexed prefab. SpawnItem hands the
 * count, the position and the chosen prefab to the pool as settings.
 */
using System;
using System.Collections.Generic;
using Game.Entities.GameItem;
using Game.Helpers;
using UnityEngine;
using Zenject;
using ArrayExtensions = Game.Helpers.ArrayExtensions;
using Object = UnityEngine.Object;

namespace Game.Managers.GameItemManager
{
    public class GameItemManager : IInitializable, IDisposable, IGameItemSpawner
    {
        private readonly CustomPrefabPool<GameItemEntity.Settings, GameItemEntity> _memoryPool;
        private readonly List<GameItemEntity> _playableList = new List<GameItemEntity>();
        private readonly Dictionary<EGameItem, GameObject> _prefabDictionary = new Dictionary<EGameItem, GameObject>();

        public GameItemManager(GameObject[] prefabList,
            CustomPrefabPool<GameItemEntity.Settings, GameItemEntity> memoryPool)
        {
            ArrayExtensions.ForEach(prefabList, x =>
            {
                var item = x.GetComponent<GameItemEntity>();

                // Prefabs without a GameItemEntity component are skipped silently.
                if (item != null)
                {
                    // Dictionary.Add throws if two prefabs carry the same GameItem value.
                    _prefabDictionary.Add(item.GameItem, x);
                }
            });

            _memoryPool = memoryPool;
        }

        public GameItemEntity SpawnItem(EGameItem item, Vector3 position, int count)
        {
            if (_prefabDictionary.ContainsKey(item))
            {
                var prefab = _prefabDictionary[item];
                return _memoryPool.Spawn(prefab,
                    new GameItemEntity.Settings
                    { Count = count, Position = position, Prefab = prefab });
            }

            // An item with no indexed prefab fails this assertion, and the method returns null to
            // the caller.
            ModestTree.Assert.That(false,
                $"Prefab for EGameItem {item} no found, need added to prefab list in GameItemManagerInstaller");
            return null;
        }

        public void DespawnItem(GameItemEntity item)
        {
            // Unity's bool conversion skips both null references and destroyed objects.
            if (item)
            {
                _memoryPool.Despawn(item);
            }
        }

        public void Dispose()
        {
            foreach (var item in _playableList)
            {
                DespawnItem(item);
            }

            _playableList.Clear();
        }

        public void Initialize()
        {
            foreach (var gameObject in _prefabDictionary.Values)
            {
                _memoryPool.WarmUp(gameObject);
            }
        }
    }
}
