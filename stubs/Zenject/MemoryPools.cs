// Stand-in for Zenject's memory pools (Zenject): MemoryPool and MonoMemoryPool (0 to 3 and 5 spawn parameters), settings.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public enum PoolExpandMethods
    {
        OneAtATime,
        Doubling,
        Disabled,
    }

    public class MemoryPoolSettings
    {
        public int InitialSize;
        public int MaxSize;
        public PoolExpandMethods ExpandMethod;

        public MemoryPoolSettings()
        {
            InitialSize = 0;
            MaxSize = int.MaxValue;
            ExpandMethod = PoolExpandMethods.OneAtATime;
        }

        public static readonly MemoryPoolSettings Default = new MemoryPoolSettings();
    }

    public interface IMemoryPool
    {
    }

    public interface IDespawnableMemoryPool<TValue> : IMemoryPool
    {
    }

    /// <summary>
    /// Keeps inactive items for reuse. Items come from the IFactory given at injection (by
    /// BindMemoryPool, or as an extra argument); the pool starts with InitialSize items and grows as
    /// ExpandMethod says. Spawn: OnSpawned(item), then Reinitialize(params, item). Despawn: OnDespawned(item).
    /// </summary>
    public abstract class MemoryPoolBase<TContract> : IDespawnableMemoryPool<TContract>, IDisposable
    {
        private readonly Stack<TContract> _inactiveItems = new Stack<TContract>();
        private IFactory<TContract> _factory;
        private MemoryPoolSettings _settings = MemoryPoolSettings.Default;
        private int _activeCount;

        [Inject]
        private void Construct(IFactory<TContract> factory, [InjectOptional] MemoryPoolSettings settings)
        {
            _factory = factory;
            _settings = settings ?? MemoryPoolSettings.Default;
            if (_settings.InitialSize > 0) Resize(_settings.InitialSize);
        }

        public int NumTotal
        {
            get { return NumInactive + NumActive; }
        }

        public int NumActive
        {
            get { return _activeCount; }
        }

        public int NumInactive
        {
            get { return _inactiveItems.Count; }
        }

        public void Despawn(TContract item)
        {
            if (_inactiveItems.Contains(item))
            {
                throw new ZenjectException("Tried to return an item to pool " + GetType().Name + " twice");
            }
            _activeCount--;
            _inactiveItems.Push(item);
            OnDespawned(item);
            if (_inactiveItems.Count > _settings.MaxSize) Resize(_settings.MaxSize);
        }

        public void Dispose()
        {
            Clear();
        }

        public void Clear()
        {
            Resize(0);
        }

        public void ExpandBy(int numToAdd)
        {
            Resize(_inactiveItems.Count + numToAdd);
        }

        public void Resize(int desiredPoolSize)
        {
            if (desiredPoolSize < 0) throw new ZenjectException("Attempted to resize the pool to a negative amount");
            while (_inactiveItems.Count > desiredPoolSize)
            {
                OnDestroyed(_inactiveItems.Pop());
            }
            while (desiredPoolSize > _inactiveItems.Count)
            {
                _inactiveItems.Push(AllocNew());
            }
        }

        protected TContract GetInternal()
        {
            if (_inactiveItems.Count == 0) ExpandPool();
            TContract item = _inactiveItems.Pop();
            _activeCount++;
            OnSpawned(item);
            return item;
        }

        private void ExpandPool()
        {
            switch (_settings.ExpandMethod)
            {
                case PoolExpandMethods.Disabled:
                    // Throws a plain ZenjectException, while Zenject throws
                    // PoolExceededFixedSizeException here, so a catch written for that type will
                    // not see this error.
                    throw new ZenjectException("Pool " + GetType().Name + " exceeded its fixed size of " + NumTotal);
                case PoolExpandMethods.Doubling:
                    ExpandBy(NumTotal == 0 ? 1 : NumTotal);
                    break;
                default:
                    ExpandBy(1);
                    break;
            }
        }

        private TContract AllocNew()
        {
            if (_factory == null)
            {
                throw new ZenjectException("Pool " + GetType().Name + " has no factory; bind it with BindMemoryPool or create it through the container.");
            }
            TContract item = _factory.Create();
            if (item == null) throw new ZenjectException("Factory '" + _factory.GetType().Name + "' returned null for pool " + GetType().Name);
            OnCreated(item);
            return item;
        }

        protected virtual void OnCreated(TContract item)
        {
        }

        protected virtual void OnDestroyed(TContract item)
        {
        }

        protected virtual void OnSpawned(TContract item)
        {
        }

        protected virtual void OnDespawned(TContract item)
        {
        }
    }

    public class MemoryPool<TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn()
        {
            TValue item = GetInternal();
            Reinitialize(item);
            return item;
        }

        protected virtual void Reinitialize(TValue item)
        {
        }
    }

    public class MemoryPool<TParam1, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1)
        {
            TValue item = GetInternal();
            Reinitialize(param1, item);
            return item;
        }

        protected virtual void Reinitialize(TParam1 param1, TValue item)
        {
        }
    }

    public class MemoryPool<TParam1, TParam2, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1, TParam2 param2)
        {
            TValue item = GetInternal();
            Reinitialize(param1, param2, item);
            return item;
        }

        protected virtual void Reinitialize(TParam1 param1, TParam2 param2, TValue item)
        {
        }
    }

    public class MemoryPool<TParam1, TParam2, TParam3, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1, TParam2 param2, TParam3 param3)
        {
            TValue item = GetInternal();
            Reinitialize(param1, param2, param3, item);
            return item;
        }

        protected virtual void Reinitialize(TParam1 param1, TParam2 param2, TParam3 param3, TValue item)
        {
        }
    }

    public class MemoryPool<TParam1, TParam2, TParam3, TParam4, TParam5, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4, TParam5 param5)
        {
            TValue item = GetInternal();
            Reinitialize(param1, param2, param3, param4, param5, item);
            return item;
        }

        protected virtual void Reinitialize(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4, TParam5 param5, TValue item)
        {
        }
    }

    /// <summary>A pool of components: created items are deactivated, spawned ones activated, despawned ones deactivated and put back under their first parent.</summary>
    public class MonoMemoryPool<TValue> : MemoryPool<TValue>
        where TValue : Component
    {
        private Transform _originalParent;

        protected override void OnCreated(TValue item)
        {
            item.gameObject.SetActive(false);
            _originalParent = item.transform.parent;
        }

        protected override void OnDestroyed(TValue item)
        {
            Object.Destroy(item.gameObject);
        }

        protected override void OnSpawned(TValue item)
        {
            item.gameObject.SetActive(true);
        }

        protected override void OnDespawned(TValue item)
        {
            item.gameObject.SetActive(false);
            if (item.transform.parent != _originalParent) item.transform.SetParent(_originalParent, false);
        }
    }

    /// <summary>A pool of components: created items are deactivated, spawned ones activated, despawned ones deactivated and put back under their first parent.</summary>
    public class MonoMemoryPool<TParam1, TValue> : MemoryPool<TParam1, TValue>
        where TValue : Component
    {
        private Transform _originalParent;

        protected override void OnCreated(TValue item)
        {
            item.gameObject.SetActive(false);
            _originalParent = item.transform.parent;
        }

        protected override void OnDestroyed(TValue item)
        {
            Object.Destroy(item.gameObject);
        }

        protected override void OnSpawned(TValue item)
        {
            item.gameObject.SetActive(true);
        }

        protected override void OnDespawned(TValue item)
        {
            item.gameObject.SetActive(false);
            if (item.transform.parent != _originalParent) item.transform.SetParent(_originalParent, false);
        }
    }

    /// <summary>A pool of components: created items are deactivated, spawned ones activated, despawned ones deactivated and put back under their first parent.</summary>
    public class MonoMemoryPool<TParam1, TParam2, TValue> : MemoryPool<TParam1, TParam2, TValue>
        where TValue : Component
    {
        private Transform _originalParent;

        protected override void OnCreated(TValue item)
        {
            item.gameObject.SetActive(false);
            _originalParent = item.transform.parent;
        }

        protected override void OnDestroyed(TValue item)
        {
            Object.Destroy(item.gameObject);
        }

        protected override void OnSpawned(TValue item)
        {
            item.gameObject.SetActive(true);
        }

        protected override void OnDespawned(TValue item)
        {
            item.gameObject.SetActive(false);
            if (item.transform.parent != _originalParent) item.transform.SetParent(_originalParent, false);
        }
    }

    /// <summary>A pool of components: created items are deactivated, spawned ones activated, despawned ones deactivated and put back under their first parent.</summary>
    public class MonoMemoryPool<TParam1, TParam2, TParam3, TValue> : MemoryPool<TParam1, TParam2, TParam3, TValue>
        where TValue : Component
    {
        private Transform _originalParent;

        protected override void OnCreated(TValue item)
        {
            item.gameObject.SetActive(false);
            _originalParent = item.transform.parent;
        }

        protected override void OnDestroyed(TValue item)
        {
            Object.Destroy(item.gameObject);
        }

        protected override void OnSpawned(TValue item)
        {
            item.gameObject.SetActive(true);
        }

        protected override void OnDespawned(TValue item)
        {
            item.gameObject.SetActive(false);
            if (item.transform.parent != _originalParent) item.transform.SetParent(_originalParent, false);
        }
    }

    /// <summary>A pool of components: created items are deactivated, spawned ones activated, despawned ones deactivated and put back under their first parent.</summary>
    public class MonoMemoryPool<TParam1, TParam2, TParam3, TParam4, TParam5, TValue> : MemoryPool<TParam1, TParam2, TParam3, TParam4, TParam5, TValue>
        where TValue : Component
    {
        private Transform _originalParent;

        protected override void OnCreated(TValue item)
        {
            item.gameObject.SetActive(false);
            _originalParent = item.transform.parent;
        }

        protected override void OnDestroyed(TValue item)
        {
            Object.Destroy(item.gameObject);
        }

        protected override void OnSpawned(TValue item)
        {
            item.gameObject.SetActive(true);
        }

        protected override void OnDespawned(TValue item)
        {
            item.gameObject.SetActive(false);
            if (item.transform.parent != _originalParent) item.transform.SetParent(_originalParent, false);
        }
    }
}
