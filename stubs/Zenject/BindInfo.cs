// Stand-in for Zenject's binding model and providers (Zenject): what one bind statement holds and how its instances are made.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    internal enum ScopeTypes
    {
        Unset,
        Transient,
        Cached,
        Singleton,
    }

    internal enum SourceKinds
    {
        New,
        Instance,
        Method,
        MethodMultiple,
        ComponentInNewPrefab,
        NewComponentOnNewPrefab,
        NewComponentOn,
        NewComponentOnNewGameObject,
        SubContainer,
        CustomFactory,
        PlaceholderFactory,
        MemoryPool,
    }

    internal enum SubContainerKinds
    {
        ByInstaller,
        ByNewPrefabInstaller,
    }

    /// <summary>How the objects of a binding are made (for factories and pools: how their items are made).</summary>
    internal sealed class ItemSpec
    {
        public Type ConcreteType;
        public SourceKinds Kind = SourceKinds.New;
        public object Instance;
        public Func<InjectContext, object> Method;
        public Func<InjectContext, Type, IEnumerable<object>> MethodMultiple;
        public Object Prefab;
        public GameObject TargetGameObject;
        public Func<InjectContext, GameObject> TargetGameObjectGetter;
        public SubContainerKinds SubContainerKind;
        public Type InstallerType;
        public object SubIdentifier;
        public Type CustomFactoryType;
        public string GameObjectName;
        public Transform ParentTransform;
        public Func<InjectContext, Transform> ParentTransformGetter;
        public readonly List<TypeValuePair> Arguments = new List<TypeValuePair>();

        // Factories and pools: the items, and the contract the items are asked as.
        public ItemSpec Item;
        public Type ItemContractType;
        public MemoryPoolSettings PoolSettings;

        /// <summary>AsSingle bindings with the same concrete type and the same source share one instance.</summary>
        public object SingletonSourceKey
        {
            get
            {
                switch (Kind)
                {
                    case SourceKinds.New:
                    case SourceKinds.NewComponentOnNewGameObject:
                        return Kind;
                    case SourceKinds.ComponentInNewPrefab:
                    case SourceKinds.NewComponentOnNewPrefab:
                        return Tuple.Create((object)Kind, (object)Prefab);
                    default:
                        return this;
                }
            }
        }
    }

    /// <summary>One bind statement: its contracts, id, condition, scope, laziness and source.</summary>
    internal sealed class BindInfo
    {
        private readonly Dictionary<Type, ProviderBase> _providers = new Dictionary<Type, ProviderBase>();

        public BindInfo(DiContainer container)
        {
            Container = container;
            Spec = new ItemSpec();
        }

        public readonly DiContainer Container;
        public readonly List<Type> ContractTypes = new List<Type>();
        public object Identifier;
        public ScopeTypes Scope = ScopeTypes.Unset;
        public bool NonLazy;
        public Func<InjectContext, bool> Condition;
        public ItemSpec Spec;
        public int Order;

        public string Describe()
        {
            return "binding of '" + string.Join(", ", ContractTypes.Select(t => t.Name)) + "'"
                + (Identifier == null ? "" : " with id '" + Identifier + "'");
        }

        public Type GetConcreteType(Type contractType)
        {
            return Spec.ConcreteType ?? contractType;
        }

        public ProviderBase GetProvider(Type contractType)
        {
            Type concrete = GetConcreteType(contractType);
            ProviderBase provider;
            if (_providers.TryGetValue(concrete, out provider)) return provider;

            ProviderBase raw = new SpecProvider(Container, Spec, concrete, this);
            ScopeTypes scope = Scope;
            if (scope == ScopeTypes.Unset)
            {
                scope = Spec.Kind == SourceKinds.PlaceholderFactory || Spec.Kind == SourceKinds.MemoryPool
                    ? ScopeTypes.Cached
                    : ScopeTypes.Transient;
            }
            if (Spec.Kind == SourceKinds.Instance)
            {
                provider = raw;
            }
            else if (scope == ScopeTypes.Transient)
            {
                provider = raw;
            }
            else if (scope == ScopeTypes.Cached)
            {
                provider = new CachedProvider(raw);
            }
            else
            {
                var key = Tuple.Create(concrete, Spec.SingletonSourceKey);
                if (!Container.SingletonProviders.TryGetValue(key, out provider))
                {
                    provider = new CachedProvider(raw);
                    Container.SingletonProviders.Add(key, provider);
                }
            }
            _providers.Add(concrete, provider);
            return provider;
        }
    }

    internal abstract class ProviderBase
    {
        /// <summary>
        /// Makes the instances; the returned action (may be null) completes them (member injection,
        /// activation). Cached providers store the instances before completing them, so circular
        /// field/method injection finds them.
        /// </summary>
        public abstract List<object> Create(InjectContext context, List<TypeValuePair> args, out Action completion);

        public List<object> GetInstances(InjectContext context, List<TypeValuePair> args)
        {
            Action completion;
            List<object> result = Create(context, args, out completion);
            if (completion != null) completion();
            return result;
        }
    }

    internal sealed class CachedProvider : ProviderBase
    {
        private readonly ProviderBase _inner;
        private List<object> _instances;
        private bool _creating;

        public CachedProvider(ProviderBase inner)
        {
            _inner = inner;
        }

        public override List<object> Create(InjectContext context, List<TypeValuePair> args, out Action completion)
        {
            completion = null;
            if (_instances != null) return _instances;
            if (_creating)
            {
                throw new ZenjectException("Circular dependency detected while creating '"
                    + (context.MemberType == null ? "?" : context.MemberType.Name) + "'. Object graph: "
                    + context.GetObjectGraphString()
                    + ". Only field, property and method injection can be circular, not constructor injection.");
            }
            _creating = true;
            List<object> instances;
            Action innerCompletion;
            try
            {
                instances = _inner.Create(context, args, out innerCompletion);
            }
            finally
            {
                _creating = false;
            }
            _instances = instances;
            if (innerCompletion != null) innerCompletion();
            return instances;
        }
    }

    /// <summary>Makes objects as an ItemSpec says.</summary>
    internal sealed class SpecProvider : ProviderBase
    {
        private readonly DiContainer _container;
        private readonly ItemSpec _spec;
        private readonly Type _concreteType;
        private readonly BindInfo _owner;
        private object _customFactory;

        public SpecProvider(DiContainer container, ItemSpec spec, Type concreteType, BindInfo owner)
        {
            _container = container;
            _spec = spec;
            _concreteType = concreteType;
            _owner = owner;
        }

        public override List<object> Create(InjectContext context, List<TypeValuePair> args, out Action completion)
        {
            completion = null;
            var allArgs = new List<TypeValuePair>(_spec.Arguments);
            if (args != null) allArgs.AddRange(args);

            switch (_spec.Kind)
            {
                case SourceKinds.Instance:
                {
                    AssertNoArgs(allArgs);
                    object instance = _spec.Instance;
                    if (instance != null) completion = () => _container.InjectIfPending(instance);
                    return new List<object> { instance };
                }
                case SourceKinds.Method:
                {
                    // A method's result is handed out as it is: an object of the context still waiting for injection
                    // (e.g. a GetComponent of the worker prefab) is injected with the others when the roots resolve.
                    // Injected on demand it would close circles, as NonLazy bindings resolve first: the NonLazy
                    // AviabilityHandler takes the StateController whose injection takes it, and WorkerMovementController
                    // (for the NonLazy WorkerAnimationController) the WorkerFacade whose injection takes it.
                    AssertNoArgs(allArgs);
                    return new List<object> { _spec.Method(context) };
                }
                case SourceKinds.MethodMultiple:
                {
                    AssertNoArgs(allArgs);
                    List<object> instances = _spec.MethodMultiple(context, _concreteType).ToList();
                    completion = () =>
                    {
                        foreach (object instance in instances)
                        {
                            if (instance != null) _container.InjectIfPending(instance);
                        }
                    };
                    return instances;
                }
                case SourceKinds.New:
                {
                    object instance = _container.InstantiateSplit(_concreteType, allArgs, context, out completion);
                    return new List<object> { instance };
                }
                case SourceKinds.PlaceholderFactory:
                {
                    allArgs.Insert(0, new TypeValuePair(typeof(FactorySource),
                        new FactorySource(_container, _spec.Item, _spec.ItemContractType, _owner)));
                    object instance = _container.InstantiateSplit(_concreteType, allArgs, context, out completion);
                    return new List<object> { instance };
                }
                case SourceKinds.MemoryPool:
                {
                    var source = new FactorySource(_container, _spec.Item, _spec.ItemContractType, _owner);
                    object itemFactory = Activator.CreateInstance(
                        typeof(ProviderItemFactory<>).MakeGenericType(_spec.ItemContractType), source);
                    allArgs.Insert(0, new TypeValuePair(itemFactory.GetType(), itemFactory));
                    allArgs.Insert(0, new TypeValuePair(typeof(MemoryPoolSettings), _spec.PoolSettings ?? new MemoryPoolSettings()));
                    object instance = _container.InstantiateSplit(_concreteType, allArgs, context, out completion);
                    return new List<object> { instance };
                }
                case SourceKinds.ComponentInNewPrefab:
                {
                    bool shouldActivate;
                    GameObject gameObject = _container.CreatePrefabCopy(_spec.Prefab, _spec, context, _concreteType, out shouldActivate);
                    Component component = gameObject.GetComponentInChildren(_concreteType, true);
                    if (component == null)
                    {
                        Object.Destroy(gameObject);
                        throw new ZenjectException("Could not find component '" + _concreteType.Name + "' on prefab '"
                            + _spec.Prefab.name + "' (" + _owner.Describe() + ").");
                    }
                    completion = () =>
                    {
                        _container.InjectGameObjectForComponent(gameObject, component, allArgs, context);
                        if (shouldActivate) gameObject.SetActive(true);
                    };
                    return new List<object> { component };
                }
                case SourceKinds.NewComponentOnNewPrefab:
                {
                    bool shouldActivate;
                    GameObject gameObject = _container.CreatePrefabCopy(_spec.Prefab, _spec, context, _concreteType, out shouldActivate);
                    Component component = gameObject.AddComponent(_concreteType);
                    completion = () =>
                    {
                        _container.InjectGameObjectForComponent(gameObject, component, allArgs, context);
                        if (shouldActivate) gameObject.SetActive(true);
                    };
                    return new List<object> { component };
                }
                case SourceKinds.NewComponentOn:
                {
                    GameObject gameObject = _spec.TargetGameObject;
                    if (_spec.TargetGameObjectGetter != null) gameObject = _spec.TargetGameObjectGetter(context);
                    if (gameObject == null)
                    {
                        throw new ZenjectException("FromNewComponentOn was given no GameObject (" + _owner.Describe() + ").");
                    }
                    Component component = gameObject.AddComponent(_concreteType);
                    completion = () => _container.InjectExplicit(component, _concreteType, allArgs, context);
                    return new List<object> { component };
                }
                case SourceKinds.NewComponentOnNewGameObject:
                {
                    GameObject gameObject = _container.CreateEmptyGameObject(_spec, context, _concreteType);
                    Component component = gameObject.AddComponent(_concreteType);
                    completion = () =>
                    {
                        _container.InjectExplicit(component, _concreteType, allArgs, context);
                        gameObject.SetActive(true);
                    };
                    return new List<object> { component };
                }
                case SourceKinds.SubContainer:
                {
                    // A new sub-container is built on every call here, so a transient binding gets
                    // one per resolve; Zenject's FromSubContainerResolve builds the sub-container
                    // once per binding and reuses it.
                    DiContainer subContainer = _container.CreateSubContainerFor(_spec, context, allArgs, _concreteType);
                    var subContext = new InjectContext(subContainer, _concreteType, _spec.SubIdentifier)
                    {
                        ParentContext = context,
                    };
                    return new List<object> { subContainer.Resolve(subContext) };
                }
                case SourceKinds.CustomFactory:
                {
                    if (_customFactory == null)
                    {
                        _customFactory = _container.Instantiate(_spec.CustomFactoryType);
                    }
                    return new List<object> { InvokeCreate(_customFactory, allArgs) };
                }
            }
            throw new ZenjectException("Unknown source for " + _owner.Describe());
        }

        private void AssertNoArgs(List<TypeValuePair> args)
        {
            if (args.Count > 0)
            {
                throw new ZenjectException("Unexpected arguments (" + string.Join(", ", args.Select(a => a.Type.Name))
                    + ") given to " + _owner.Describe() + ", whose source takes none.");
            }
        }

        private static object InvokeCreate(object factory, List<TypeValuePair> args)
        {
            MethodInfo create = factory.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == "Create" && m.GetParameters().Length == args.Count);
            if (create == null)
            {
                throw new ZenjectException("Factory '" + factory.GetType().Name + "' has no Create method taking "
                    + args.Count + " arguments.");
            }
            try
            {
                return create.Invoke(factory, args.Select(a => a.Value).ToArray());
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                throw;
            }
        }
    }

    /// <summary>What a PlaceholderFactory or a pool creates its items with.</summary>
    internal sealed class FactorySource
    {
        private readonly DiContainer _container;
        private readonly ProviderBase _provider;
        private readonly Type _itemContractType;
        private readonly BindInfo _owner;

        public FactorySource(DiContainer container, ItemSpec item, Type itemContractType, BindInfo owner)
        {
            _container = container;
            _itemContractType = itemContractType;
            _owner = owner;
            _provider = new SpecProvider(container, item, item.ConcreteType ?? itemContractType, owner);
        }

        public object Create(List<TypeValuePair> args)
        {
            var context = new InjectContext(_container, _itemContractType);
            List<object> instances = _provider.GetInstances(context, args);
            if (instances.Count != 1)
            {
                throw new ZenjectException("Factory for '" + _itemContractType.Name + "' produced " + instances.Count
                    + " objects instead of one (" + _owner.Describe() + ").");
            }
            return instances[0];
        }
    }

    /// <summary>The IFactory a bound pool fills itself from.</summary>
    internal sealed class ProviderItemFactory<TValue> : IFactory<TValue>
    {
        private readonly FactorySource _source;

        public ProviderItemFactory(FactorySource source)
        {
            _source = source;
        }

        public TValue Create()
        {
            return (TValue)_source.Create(new List<TypeValuePair>());
        }
    }
}
