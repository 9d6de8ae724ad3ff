/*
 * Keeps one Zenject memory pool per prefab, created on the first WarmUp or Spawn for that prefab,
 * so components of one type but from different prefabs are recycled separately. Each pool builds
 * new instances through ComponentFromPrefabFactory, which instantiates the prefab with injection
 * under a shared parent transform. The custom pool subclasses activate an object and call its
 * OnSpawn hook when it leaves the pool, and deactivate it when it returns. Despawn finds the pool
 * through the item's GetPrefab, so that must return the same prefab object the item was spawned
 * from.
 */
using System.Collections.Generic;
using Zenject;
using UnityEngine;

namespace Game.Helpers
{
    public class CustomPrefabPool<TValue> where TValue : Component, ICustomPrefabPoolable
    {
        private readonly DiContainer _container;
        private readonly MemoryPoolSettings _memoryPoolSettings;
        private readonly Transform _transformGroup;
        /// <summary>
        /// Keyed by prefab reference, one pool per distinct prefab.
        /// </summary>
        private readonly Dictionary<GameObject, MemoryPool<TValue>> _pools = new Dictionary<GameObject, MemoryPool<TValue>>();

        public CustomPrefabPool(DiContainer container, MemoryPoolSettings memoryPoolSettings, Transform transformGroup)
        {
            _container = container;
            _memoryPoolSettings = memoryPoolSettings;
            _transformGroup = transformGroup;
        }

        public void WarmUp(GameObject prefab)
        {
            // Only creates and registers the pool; whether instances are pre-created at this point
            // depends on the MemoryPoolSettings handed to it.
            if (!_pools.TryGetValue(prefab, out var pool))
            {
                pool = CreatePool(prefab);
                _pools.Add(prefab, pool);
            }
        }
        
        public TValue Spawn(GameObject prefab)
        {
            if (!_pools.TryGetValue(prefab, out var pool))
            {
                pool = CreatePool(prefab);
                _pools.Add(prefab, pool);
            }

            return pool.Spawn();
        }

        public void Despawn(TValue item)
        {
            // The dictionary indexer throws KeyNotFoundException when GetPrefab returns a prefab
            // that no pool here was created for.
            _pools[item.GetPrefab()].Despawn(item);
        }
        
        private MemoryPool<TValue> CreatePool(GameObject prefab)
        {
            // Settings and factory are passed as extra arguments for the container to inject into
            // the new pool, alongside anything else it resolves itself.
            return _container.Instantiate<CustomMemoryPool<TValue>>(new object[]
            {
                _memoryPoolSettings,
                new ComponentFromPrefabFactory<TValue>(prefab, _container, _transformGroup)
            });
        }
    }
    
    public class CustomPrefabPool<TParam1, TValue> where TValue : Component, ICustomPrefabPoolable<TParam1>
    {
        private readonly DiContainer _container;
        private readonly MemoryPoolSettings _memoryPoolSettings;
        private readonly Transform _transformGroup;
        private readonly Dictionary<GameObject, MemoryPool<TParam1, TValue>> _pools = new Dictionary<GameObject, MemoryPool<TParam1, TValue>>();

        public CustomPrefabPool(DiContainer container, MemoryPoolSettings memoryPoolSettings, Transform transformGroup)
        {
            _container = container;
            _memoryPoolSettings = memoryPoolSettings;
            _transformGroup = transformGroup;
        }

        public void WarmUp(GameObject prefab)
        {
            if (!_pools.TryGetValue(prefab, out var pool))
            {
                pool = CreatePool(prefab);
                _pools.Add(prefab, pool);
            }
        }

        public TValue Spawn(GameObject prefab, TParam1 param)
        {
            if (!_pools.TryGetValue(prefab, out var pool))
            {
                // An unwarmed prefab still spawns: a warning is logged and the pool is created on
                // the spot.
                Debug.LogWarning($"{prefab.name} is cold. Warmup it first.");
                pool = CreatePool(prefab);
                _pools.Add(prefab, pool);
            }
                
            return pool.Spawn(param);
        }
        
        private MemoryPool<TParam1, TValue> CreatePool(GameObject prefab)
        {
            return _container.Instantiate<CustomMemoryPool<TParam1, TValue>>(new object[]
            {
                _memoryPoolSettings,
                new ComponentFromPrefabFactory<TValue>(prefab, _container, _transformGroup)
            });
        }

        public void Despawn(TValue item)
        {
            _pools[item.GetPrefab()].Despawn(item);
        }
    }
    
    internal class CustomMemoryPool<TValue> : MonoMemoryPool<TValue> where TValue : Component, ICustomPrefabPoolable
    {
        protected override void Reinitialize(TValue item)
        {
            // The object is activated before OnSpawn, so the item's hook runs on an active
            // GameObject.
            base.Reinitialize(item);

            item.gameObject.SetActive(true);

            item.OnSpawn();
        }

        protected override void OnDespawned(TValue item)
        {
            base.OnDespawned(item);

            // OnDespawn runs while the object is still active; only afterwards is it hidden until
            // its next spawn.
            item.OnDespawn();

            item.gameObject.SetActive(false);
        }
    }

    internal class CustomMemoryPool<TParam1, TValue> : MonoMemoryPool<TParam1, TValue> where TValue : Component, ICustomPrefabPoolable<TParam1>
    {
        protected override void Reinitialize(TParam1 param, TValue item)
        {
            base.Reinitialize(param, item);
            
            item.gameObject.SetActive(true);

            item.OnSpawn(param);
        }

        /// <summary>
        /// Unlike the parameterless pool, no OnDespawn hook is called on return; the object is only
        /// deactivated.
        /// </summary>
        protected override void OnDespawned(TValue item)
        {
            base.OnDespawned(item);
            
            item.gameObject.SetActive(false);
        }
    }
    
    internal class ComponentFromPrefabFactory<TValue> : IFactory<TValue> where TValue : Component
    {
        private readonly DiContainer _container;
        private readonly GameObject _prefab;
        private readonly Transform _transformGroup;

        public ComponentFromPrefabFactory(GameObject prefab, DiContainer container, Transform transformGroup)
        {
            _container = container;
            _transformGroup = transformGroup;
            _prefab = prefab;
        }
        
        public TValue Create()
        {
            // Instantiates the prefab through the container so it is injected, parents it under
            // _transformGroup and returns its TValue component.
            return _container.InstantiatePrefabForComponent<TValue>(_prefab, _transformGroup);
        }
    }
}
