// Stand-in for Zenject's kernels and lifecycle managers (Zenject): IInitializable on Start, ITickable/ILateTickable per frame, IDisposable on destroy.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public interface ILateTickable
    {
        void LateTick();
    }

    /// <summary>Runs Initialize once on every IInitializable bound in its context's container, in bind order.</summary>
    public class InitializableManager
    {
        private readonly List<IInitializable> _initializables = new List<IInitializable>();
        private bool _hasInitialized;

        internal bool HasInitialized { get { return _hasInitialized; } }

        public void Add(IInitializable initializable)
        {
            if (_hasInitialized)
            {
                throw new ZenjectException("Added IInitializable '" + initializable.GetType().Name + "' after Initialize already ran.");
            }
            _initializables.Add(initializable);
        }

        public void Initialize()
        {
            if (_hasInitialized) throw new ZenjectException("InitializableManager.Initialize was called twice.");
            _hasInitialized = true;
            // Items run in the order they were added, with no execution-order priority, unlike
            // Zenject's InitializableManager, which sorts them by priority first.
            foreach (IInitializable initializable in _initializables.ToArray())
            {
                try
                {
                    initializable.Initialize();
                }
                catch (Exception e)
                {
                    throw new ZenjectException("Error occurred while initializing IInitializable with type '"
                        + initializable.GetType().FullName + "': " + e.Message, e);
                }
            }
        }
    }

    /// <summary>Ticks every ITickable (Update) and ILateTickable (LateUpdate) of its context, in bind order.</summary>
    public class TickableManager
    {
        /// <summary>
        /// Unlike Zenject's TickableManager, there is no execution-order priority and no
        /// fixed-update list, so tickables run in the order added and nothing is ticked on
        /// FixedUpdate.
        /// </summary>
        private readonly List<ITickable> _tickables = new List<ITickable>();
        private readonly List<ILateTickable> _lateTickables = new List<ILateTickable>();

        public bool IsPaused { get; set; }

        public void Add(ITickable tickable)
        {
            _tickables.Add(tickable);
        }

        public void AddLate(ILateTickable tickable)
        {
            _lateTickables.Add(tickable);
        }

        public void Update()
        {
            if (IsPaused) return;
            foreach (ITickable tickable in _tickables.ToArray())
            {
                tickable.Tick();
            }
        }

        public void LateUpdate()
        {
            if (IsPaused) return;
            foreach (ILateTickable tickable in _lateTickables.ToArray())
            {
                tickable.LateTick();
            }
        }
    }

    /// <summary>Disposes the IDisposables of its context (reverse order of adding) when the context is destroyed.</summary>
    public class DisposableManager
    {
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        private readonly List<Action> _lateDisposables = new List<Action>();
        private bool _disposed;
        private bool _lateDisposed;

        public void Add(IDisposable disposable)
        {
            if (!_disposables.Contains(disposable)) _disposables.Add(disposable);
        }

        internal void AddLate(Action lateDispose)
        {
            _lateDisposables.Add(lateDispose);
        }

        public void Dispose()
        {
            // A second call returns silently here, while Zenject's DisposableManager asserts that
            // it is not disposed twice.
            if (_disposed) return;
            _disposed = true;
            for (int i = _disposables.Count - 1; i >= 0; i--)
            {
                IDisposable disposable = _disposables[i];
                try
                {
                    disposable.Dispose();
                }
                catch (Exception e)
                {
                    // The failure is logged and the loop goes on to the next item, unlike Zenject,
                    // which rethrows it wrapped in an exception and so stops disposing the rest.
                    Debug.LogException(new ZenjectException("Error occurred while disposing IDisposable with type '"
                        + disposable.GetType().FullName + "': " + e.GetType().Name + ": " + e.Message, e));
                }
            }
        }

        public void LateDispose()
        {
            if (_lateDisposed) return;
            _lateDisposed = true;
            for (int i = _lateDisposables.Count - 1; i >= 0; i--)
            {
                try
                {
                    _lateDisposables[i]();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    /// <summary>The three managers of one context container.</summary>
    internal sealed class KernelManagers
    {
        public readonly InitializableManager Initializables = new InitializableManager();
        public readonly TickableManager Tickables = new TickableManager();
        public readonly DisposableManager Disposables = new DisposableManager();

        public void Bind(DiContainer container)
        {
            container.Managers = this;
            container.Bind<InitializableManager>().FromInstance(Initializables);
            container.Bind<TickableManager>().FromInstance(Tickables);
            container.Bind<DisposableManager>().FromInstance(Disposables);
        }

        /// <summary>Creates and registers every ITickable, ILateTickable, IInitializable and IDisposable bound in the container itself.</summary>
        public void Gather(DiContainer container)
        {
            foreach (ITickable tickable in container.ResolveAllLocal<ITickable>(typeof(TickableManager)))
            {
                Tickables.Add(tickable);
            }
            foreach (ILateTickable tickable in container.ResolveAllLocal<ILateTickable>(typeof(TickableManager)))
            {
                Tickables.AddLate(tickable);
            }
            foreach (IInitializable initializable in container.ResolveAllLocal<IInitializable>(typeof(InitializableManager)))
            {
                Initializables.Add(initializable);
            }
            foreach (IDisposable disposable in container.ResolveAllLocal<IDisposable>(typeof(DisposableManager)))
            {
                Disposables.Add(disposable);
            }
        }
    }

    /// <summary>The MonoBehaviour that drives a context's managers from the engine loop.</summary>
    public abstract class MonoKernel : MonoBehaviour
    {
        private KernelManagers _managers;
        private bool _initialized;
        private bool _destroyed;

        internal void SetManagers(KernelManagers managers)
        {
            _managers = managers;
        }

        public virtual void Start()
        {
            Initialize();
        }

        public void Initialize()
        {
            if (_initialized || _managers == null) return;
            _initialized = true;
            _managers.Initializables.Initialize();
        }

        /// <summary>
        /// No FixedUpdate is defined here, unlike Zenject's MonoKernel, which forwards FixedUpdate
        /// to its TickableManager.
        /// </summary>
        public virtual void Update()
        {
            if (_managers != null && _initialized) _managers.Tickables.Update();
        }

        public virtual void LateUpdate()
        {
            if (_managers != null && _initialized) _managers.Tickables.LateUpdate();
        }

        public virtual void OnDestroy()
        {
            if (_managers == null || _destroyed) return;
            _destroyed = true;
            _managers.Disposables.Dispose();
            _managers.Disposables.LateDispose();
        }
    }

    public class ProjectKernel : MonoKernel
    {
    }

    public class SceneKernel : MonoKernel
    {
    }

    public class DefaultGameObjectKernel : MonoKernel
    {
    }
}
