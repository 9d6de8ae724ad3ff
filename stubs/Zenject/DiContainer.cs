// Stand-in for Zenject.DiContainer (Zenject): bindings, resolve with parent fallback, injection, instantiation of objects and prefabs, sub-containers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>
    /// A dependency-injection container. Bindings are looked up here first, then in the parent
    /// containers. Objects made by a binding are injected by the container that holds the binding.
    /// </summary>
    public class DiContainer
    {
        private const int MaxResolveDepth = 200;
        private static int s_ResolveDepth;

        private readonly DiContainer _parent;
        private readonly Dictionary<Type, List<BindInfo>> _bindings = new Dictionary<Type, List<BindInfo>>();
        private readonly List<BindInfo> _bindOrder = new List<BindInfo>();
        private readonly List<object> _pendingInjects = new List<object>();
        private readonly HashSet<object> _pendingSet = new HashSet<object>(ReferenceEqualityComparer.Instance);
        private Transform _defaultParent;
        private bool _hasDefaultParent;
        private int _bindCounter;
        private bool _hasResolvedRoots;

        internal readonly Dictionary<Tuple<Type, object>, ProviderBase> SingletonProviders =
            new Dictionary<Tuple<Type, object>, ProviderBase>();
        internal readonly Dictionary<Type, SignalDeclaration> SignalDeclarations = new Dictionary<Type, SignalDeclaration>();
        internal bool HasSignalBus;

        /// <summary>The context (ProjectContext, SceneContext, GameObjectContext) this container belongs to, if any.</summary>
        internal Context Context;

        /// <summary>The lifecycle managers of the context this container belongs to (null for plain sub-containers).</summary>
        internal KernelManagers Managers;

        public DiContainer()
            : this(null)
        {
        }

        public DiContainer(DiContainer parentContainer)
        {
            _parent = parentContainer;
            if (parentContainer != null && parentContainer.SignalBusInChain)
            {
                // As in Zenject, every sub-container of a container with signals gets its own bus,
                // which falls back to the parent bus for signals it does not declare.
                InstallSignalBus();
            }
        }

        /// <summary>
        /// Where new GameObjects of this container go when a binding names no UnderTransform.
        /// Inherited from the parent container unless set (contexts set it: the project context's
        /// and a GameObjectContext's own transform; a scene context's null, i.e. the scene root).
        /// </summary>
        public Transform DefaultParent
        {
            get
            {
                if (_hasDefaultParent) return _defaultParent;
                return _parent == null ? null : _parent.DefaultParent;
            }
            set
            {
                _defaultParent = value;
                _hasDefaultParent = true;
            }
        }

        public DiContainer CreateSubContainer()
        {
            return new DiContainer(this);
        }

        // ==================================================================== binding

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            BindInfo info = StartBinding(typeof(TContract));
            return new ConcreteIdBinderGeneric<TContract>(info, info.Spec);
        }

        public ConcreteIdBinderGeneric<object> Bind<TContract1, TContract2>()
        {
            return Bind(typeof(TContract1), typeof(TContract2));
        }

        public ConcreteIdBinderGeneric<object> Bind(params Type[] contractTypes)
        {
            BindInfo info = StartBinding(contractTypes);
            return new ConcreteIdBinderGeneric<object>(info, info.Spec);
        }

        /// <summary>Removes this container's bindings of TContract, then starts a new one.</summary>
        public ConcreteIdBinderGeneric<TContract> Rebind<TContract>()
        {
            Unbind<TContract>();
            return Bind<TContract>();
        }

        public bool Unbind<TContract>()
        {
            return Unbind(typeof(TContract));
        }

        public bool Unbind(Type contractType)
        {
            List<BindInfo> list;
            // Every binding of the contract is dropped, whatever its id; Zenject's Unbind<T>()
            // removes only the bindings that have no id.
            if (!_bindings.TryGetValue(contractType, out list) || list.Count == 0) return false;
            foreach (BindInfo info in list) info.ContractTypes.Remove(contractType);
            _bindings.Remove(contractType);
            return true;
        }

        /// <summary>Binds T and every interface T implements to one T.</summary>
        public ConcreteIdBinderGeneric<T> BindInterfacesAndSelfTo<T>()
        {
            var contracts = new List<Type>(typeof(T).GetInterfaces()) { typeof(T) };
            BindInfo info = StartBinding(contracts.ToArray());
            info.Spec.ConcreteType = typeof(T);
            return new ConcreteIdBinderGeneric<T>(info, info.Spec);
        }

        public ConcreteIdBinderGeneric<TContract> BindInstance<TContract>(TContract instance)
        {
            return Bind<TContract>().FromInstance(instance);
        }

        /// <summary>Binds each object to its own runtime type.</summary>
        public void BindInstances(params object[] instances)
        {
            foreach (object instance in instances)
            {
                if (instance == null)
                {
                    throw new ZenjectException("BindInstances was given a null value; its type cannot be known.");
                }
                BindInfo info = StartBinding(instance.GetType());
                info.Spec.Kind = SourceKinds.Instance;
                info.Spec.Instance = instance;
            }
        }

        internal ConcreteIdBinderGeneric<TValue> BindFactoryInternal<TValue, TFactory>()
        {
            BindInfo info = StartBinding(typeof(TFactory));
            info.Spec.Kind = SourceKinds.PlaceholderFactory;
            info.Spec.ConcreteType = typeof(TFactory);
            info.Spec.ItemContractType = typeof(TValue);
            info.Spec.Item = new ItemSpec { ConcreteType = typeof(TValue) };
            return new ConcreteIdBinderGeneric<TValue>(info, info.Spec.Item);
        }

        /// <summary>Binds the pool type (cached); the From* methods of the binder say how its items are made.</summary>
        public ConcreteIdBinderGeneric<TItemContract> BindMemoryPool<TItemContract, TPool>()
            where TPool : IMemoryPool
        {
            BindInfo info = StartBinding(typeof(TPool));
            info.Spec.Kind = SourceKinds.MemoryPool;
            info.Spec.ConcreteType = typeof(TPool);
            info.Spec.ItemContractType = typeof(TItemContract);
            info.Spec.PoolSettings = new MemoryPoolSettings();
            info.Spec.Item = new ItemSpec { ConcreteType = typeof(TItemContract) };
            return new ConcreteIdBinderGeneric<TItemContract>(info, info.Spec.Item);
        }

        private BindInfo StartBinding(params Type[] contractTypes)
        {
            var info = new BindInfo(this) { Order = _bindCounter++ };
            foreach (Type contract in contractTypes.Distinct())
            {
                info.ContractTypes.Add(contract);
                List<BindInfo> list;
                if (!_bindings.TryGetValue(contract, out list))
                {
                    list = new List<BindInfo>();
                    _bindings.Add(contract, list);
                }
                list.Add(info);
            }
            _bindOrder.Add(info);
            return info;
        }

        public bool HasBinding<TContract>()
        {
            return HasBinding(new InjectContext(this, typeof(TContract)));
        }

        public bool HasBinding(InjectContext context)
        {
            foreach (DiContainer c in SearchChain(context))
            {
                if (c.GetLocalMatches(context).Count > 0) return true;
            }
            return false;
        }

        // ==================================================================== resolving

        public TContract Resolve<TContract>()
        {
            return (TContract)Resolve(typeof(TContract));
        }

        public object Resolve(Type contractType)
        {
            return Resolve(new InjectContext(this, contractType));
        }

        /// <summary>Null when nothing is bound (still throws when several bindings match).</summary>
        public TContract TryResolve<TContract>()
            where TContract : class
        {
            return (TContract)TryResolve(typeof(TContract));
        }

        public object TryResolve(Type contractType)
        {
            return Resolve(new InjectContext(this, contractType, null, true));
        }

        /// <summary>Resolves one object for the context; throws (unless optional) when none or several match.</summary>
        public object Resolve(InjectContext context)
        {
            if (context.Container == null) context.Container = this;
            object result;
            if (TryResolveSingle(context, out result)) return result;
            if (context.Optional) return null;
            throw MissingException(context);
        }

        internal IEnumerable<object> ResolveAll(InjectContext context)
        {
            if (context.Container == null) context.Container = this;
            var result = new List<object>();
            using (new DepthGuard(context))
            {
                foreach (DiContainer c in SearchChain(context))
                {
                    foreach (BindInfo info in c.GetLocalMatches(context))
                    {
                        result.AddRange(c.GetInstancesChecked(info, context));
                    }
                }
            }
            return result;
        }

        private IEnumerable<DiContainer> SearchChain(InjectContext context)
        {
            switch (context.SourceType)
            {
                case InjectSources.Local:
                    yield return this;
                    break;
                case InjectSources.Parent:
                    if (_parent != null) yield return _parent;
                    break;
                case InjectSources.AnyParent:
                    for (DiContainer c = _parent; c != null; c = c._parent) yield return c;
                    break;
                default:
                    for (DiContainer c = this; c != null; c = c._parent) yield return c;
                    break;
            }
        }

        private List<BindInfo> GetLocalMatches(InjectContext context)
        {
            var result = new List<BindInfo>();
            List<BindInfo> list;
            if (!_bindings.TryGetValue(context.MemberType, out list)) return result;
            foreach (BindInfo info in list)
            {
                if (!Equals(info.Identifier, context.Identifier)) continue;
                if (info.Condition != null && !info.Condition(context)) continue;
                result.Add(info);
            }
            return result;
        }

        private List<object> GetInstancesChecked(BindInfo info, InjectContext context)
        {
            List<object> instances = info.GetProvider(context.MemberType).GetInstances(context, null);
            foreach (object instance in instances)
            {
                if (instance != null && !context.MemberType.IsInstanceOfType(instance))
                {
                    throw new ZenjectException("The " + info.Describe() + " produced an object of type '"
                        + instance.GetType().Name + "', which is not a '" + context.MemberType.Name + "'.");
                }
            }
            return instances;
        }

        internal bool TryResolveSingle(InjectContext context, out object result)
        {
            using (new DepthGuard(context))
            {
                foreach (DiContainer c in SearchChain(context))
                {
                    List<BindInfo> matches = c.GetLocalMatches(context);
                    if (matches.Count == 0) continue;
                    if (matches.Count > 1)
                    {
                        // Zenject prefers the bindings that have a condition.
                        List<BindInfo> conditioned = matches.Where(m => m.Condition != null).ToList();
                        if (conditioned.Count > 0) matches = conditioned;
                    }
                    if (matches.Count > 1)
                    {
                        throw new ZenjectException("Found multiple matches when only one was expected for type '"
                            + context.MemberType.Name + "'" + DescribeTarget(context) + ".");
                    }
                    List<object> instances = c.GetInstancesChecked(matches[0], context);
                    if (instances.Count == 1)
                    {
                        result = instances[0];
                        return true;
                    }
                    if (instances.Count > 1)
                    {
                        throw new ZenjectException("Found multiple matches (" + instances.Count + " objects from one "
                            + matches[0].Describe() + ") when only one was expected for type '" + context.MemberType.Name
                            + "'" + DescribeTarget(context) + ".");
                    }
                    result = null;
                    return false;
                }

                return TryResolveSpecial(context, out result);
            }
        }

        // Types the container supplies without a binding: itself, LazyInject<T> and collections of all matches.
        private bool TryResolveSpecial(InjectContext context, out object result)
        {
            Type type = context.MemberType;
            if (type == typeof(DiContainer))
            {
                result = context.Container ?? this;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(LazyInject<>))
            {
                InjectContext lazyContext = context.CreateSubContext(type.GetGenericArguments()[0], context.Identifier);
                result = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                    null, new object[] { context.Container ?? this, lazyContext }, null);
                return true;
            }
            Type elementType = GetCollectionElementType(type);
            if (elementType != null)
            {
                InjectContext elementContext = context.CreateSubContext(elementType, context.Identifier);
                List<object> all = ResolveAll(elementContext).ToList();
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(elementType, all.Count);
                    for (int i = 0; i < all.Count; i++) array.SetValue(all[i], i);
                    result = array;
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                    foreach (object item in all) list.Add(item);
                    result = list;
                }
                return true;
            }
            result = null;
            return false;
        }

        private static Type GetCollectionElementType(Type type)
        {
            if (type.IsArray && type.GetArrayRank() == 1) return type.GetElementType();
            if (!type.IsGenericType) return null;
            Type definition = type.GetGenericTypeDefinition();
            if (definition == typeof(List<>) || definition == typeof(IList<>) || definition == typeof(IEnumerable<>)
                || definition == typeof(ICollection<>) || definition == typeof(IReadOnlyList<>)
                || definition == typeof(IReadOnlyCollection<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        private static string DescribeTarget(InjectContext context)
        {
            string text = "";
            if (context.Identifier != null) text += " with id '" + context.Identifier + "'";
            if (context.ObjectType != null)
            {
                text += " while injecting '" + context.ObjectType.FullName + "'";
                if (!string.IsNullOrEmpty(context.MemberName)) text += " (member '" + context.MemberName + "')";
            }
            string graph = context.GetObjectGraphString();
            if (graph.Contains("->")) text += ". Object graph: " + graph;
            return text;
        }

        private static ZenjectException MissingException(InjectContext context)
        {
            return new ZenjectException("Unable to resolve '" + context.MemberType.FullName + "'" + DescribeTarget(context) + ".");
        }

        private struct DepthGuard : IDisposable
        {
            public DepthGuard(InjectContext context)
            {
                if (++s_ResolveDepth > MaxResolveDepth)
                {
                    s_ResolveDepth = 0;
                    throw new ZenjectException("Resolve nested too deep (circular transient dependency?) at '"
                        + context.MemberType.Name + "'. Object graph: " + context.GetObjectGraphString());
                }
            }

            public void Dispose()
            {
                if (s_ResolveDepth > 0) s_ResolveDepth--;
            }
        }

        // ==================================================================== injection

        /// <summary>Creates T (constructor injection, then fields, properties and [Inject] methods).</summary>
        public T Instantiate<T>()
        {
            return (T)Instantiate(typeof(T), null);
        }

        /// <summary>Creates T; the extra arguments are matched by type to its constructor and inject members.</summary>
        public T Instantiate<T>(IEnumerable<object> extraArgs)
        {
            return (T)Instantiate(typeof(T), extraArgs);
        }

        public object Instantiate(Type concreteType)
        {
            return Instantiate(concreteType, null);
        }

        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs)
        {
            return InstantiateExplicit(concreteType, InjectUtil.CreateArgList(extraArgs));
        }

        public object InstantiateExplicit(Type concreteType, List<TypeValuePair> extraArgs)
        {
            Action completion;
            object instance = InstantiateSplit(concreteType, extraArgs, null, out completion);
            completion();
            return instance;
        }

        /// <summary>Constructs the object now; the returned action injects its members and checks that every extra argument was used.</summary>
        internal object InstantiateSplit(Type concreteType, List<TypeValuePair> extraArgs, InjectContext parentContext, out Action completion)
        {
            if (concreteType.IsAbstract || concreteType.IsInterface)
            {
                throw new ZenjectException("Cannot instantiate abstract type or interface '" + concreteType.FullName
                    + "'; bind it To a concrete type." + (parentContext == null ? "" : " Object graph: " + parentContext.GetObjectGraphString()));
            }
            if (typeof(Component).IsAssignableFrom(concreteType))
            {
                throw new ZenjectException("Cannot use 'new' for component type '" + concreteType.FullName
                    + "'; use FromNewComponentOn / FromComponentInNewPrefab instead.");
            }
            if (typeof(ScriptableObject).IsAssignableFrom(concreteType))
            {
                throw new ZenjectException("Cannot use 'new' for ScriptableObject type '" + concreteType.FullName + "'.");
            }
            var args = extraArgs == null ? new List<TypeValuePair>() : new List<TypeValuePair>(extraArgs);
            InjectTypeInfo info = TypeAnalyzer.GetInfo(concreteType);
            var context = CreateObjectContext(concreteType, null, parentContext);

            object instance;
            if (info.Constructor == null)
            {
                instance = Activator.CreateInstance(concreteType);
            }
            else
            {
                var values = new object[info.ConstructorParameters.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    InjectableInfo parameter = info.ConstructorParameters[i];
                    object value;
                    if (!ResolveInjectable(parameter, concreteType, null, args, context, out value))
                    {
                        value = parameter.HasDefaultValue ? parameter.DefaultValue : DefaultOf(parameter.MemberType);
                    }
                    values[i] = value;
                }
                try
                {
                    instance = info.Constructor.Invoke(values);
                }
                catch (TargetInvocationException e)
                {
                    throw new ZenjectException("Error occurred while instantiating object of type '" + concreteType.FullName
                        + "': " + (e.InnerException ?? e).Message, e.InnerException ?? e);
                }
            }
            completion = () =>
            {
                InjectMembers(instance, concreteType, info, args, context);
                CheckArgsUsed(args, concreteType);
            };
            return instance;
        }

        /// <summary>Injects fields, properties and [Inject] methods (base classes first).</summary>
        public void Inject(object injectable)
        {
            Inject(injectable, null);
        }

        public void Inject(object injectable, IEnumerable<object> extraArgs)
        {
            InjectExplicit(injectable, injectable.GetType(), InjectUtil.CreateArgList(extraArgs), null);
        }

        internal void InjectExplicit(object injectable, Type injectableType, List<TypeValuePair> extraArgs, InjectContext parentContext)
        {
            if (injectable == null) throw new ZenjectException("Cannot inject into null.");
            RemovePending(injectable);
            var args = extraArgs == null ? new List<TypeValuePair>() : new List<TypeValuePair>(extraArgs);
            InjectTypeInfo info = TypeAnalyzer.GetInfo(injectable.GetType());
            InjectMembers(injectable, injectableType, info, args, CreateObjectContext(injectableType, injectable, parentContext));
            CheckArgsUsed(args, injectableType);
        }

        private InjectContext CreateObjectContext(Type objectType, object instance, InjectContext parentContext)
        {
            return new InjectContext
            {
                Container = this,
                ObjectType = objectType,
                ObjectInstance = instance,
                MemberType = objectType,
                ParentContext = parentContext,
            };
        }

        private void InjectMembers(object instance, Type objectType, InjectTypeInfo info, List<TypeValuePair> args, InjectContext objectContext)
        {
            if (!info.HasMembers) return;
            objectContext.ObjectInstance = instance;
            foreach (InjectLevel level in info.Levels)
            {
                foreach (InjectableInfo member in level.Members)
                {
                    object value;
                    if (ResolveInjectable(member, objectType, instance, args, objectContext, out value))
                    {
                        member.Setter(instance, value);
                    }
                }
                foreach (InjectMethodInfo method in level.Methods)
                {
                    var values = new object[method.Parameters.Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        InjectableInfo parameter = method.Parameters[i];
                        object value;
                        if (!ResolveInjectable(parameter, objectType, instance, args, objectContext, out value))
                        {
                            value = parameter.HasDefaultValue ? parameter.DefaultValue : DefaultOf(parameter.MemberType);
                        }
                        values[i] = value;
                    }
                    try
                    {
                        method.Method.Invoke(instance, values);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                    }
                }
            }
        }

        // False only for an optional member that nothing provides (it is then left as it is).
        private bool ResolveInjectable(InjectableInfo injectable, Type objectType, object instance,
            List<TypeValuePair> args, InjectContext objectContext, out object value)
        {
            if (InjectUtil.PopValueWithType(args, injectable.MemberType, out value)) return true;
            var context = new InjectContext
            {
                Container = this,
                ObjectType = objectType,
                ObjectInstance = instance,
                MemberType = injectable.MemberType,
                MemberName = injectable.MemberName,
                Identifier = injectable.Identifier,
                Optional = injectable.Optional,
                ParentContext = objectContext,
            };
            if (TryResolveSingle(context, out value)) return true;
            if (injectable.Optional) return false;
            throw MissingException(context);
        }

        private static void CheckArgsUsed(List<TypeValuePair> args, Type objectType)
        {
            if (args.Count == 0) return;
            throw new ZenjectException("Passed unnecessary parameters when injecting into type '" + objectType.FullName
                + "'. Extra parameters: " + string.Join(", ", args.Select(a => a.Type.Name)));
        }

        private static object DefaultOf(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        // ---- objects waiting for injection (a context's scene or prefab MonoBehaviours) ----

        /// <summary>Injects the object when ResolveRoots runs, or earlier when a binding hands it out.</summary>
        public void QueueForInject(object instance)
        {
            if (instance == null || _pendingSet.Contains(instance)) return;
            _pendingSet.Add(instance);
            _pendingInjects.Add(instance);
        }

        internal void InjectIfPending(object instance)
        {
            for (DiContainer c = this; c != null; c = c._parent)
            {
                if (c._pendingSet.Contains(instance))
                {
                    c.InjectExplicit(instance, instance.GetType(), null, null);
                    return;
                }
            }
        }

        private void RemovePending(object instance)
        {
            for (DiContainer c = this; c != null; c = c._parent)
            {
                if (c._pendingSet.Remove(instance))
                {
                    c._pendingInjects.Remove(instance);
                    return;
                }
            }
        }

        /// <summary>Resolves the NonLazy bindings (in bind order), then injects the queued objects.</summary>
        public void ResolveRoots()
        {
            if (_hasResolvedRoots) throw new ZenjectException("ResolveRoots was already called on this container.");
            _hasResolvedRoots = true;
            var done = new HashSet<ProviderBase>();
            for (int i = 0; i < _bindOrder.Count; i++)
            {
                BindInfo info = _bindOrder[i];
                if (!info.NonLazy || info.ContractTypes.Count == 0) continue;
                foreach (Type contract in info.ContractTypes.ToArray())
                {
                    ProviderBase provider = info.GetProvider(contract);
                    if (!done.Add(provider)) continue;
                    var context = new InjectContext(this, contract, info.Identifier);
                    provider.GetInstances(context, null);
                }
            }
            InjectPending();
        }

        internal void InjectPending()
        {
            while (_pendingInjects.Count > 0)
            {
                object instance = _pendingInjects[0];
                _pendingInjects.RemoveAt(0);
                _pendingSet.Remove(instance);
                if (instance is Object && (Object)instance == null) continue;
                InjectExplicit(instance, instance.GetType(), null, null);
            }
        }

        /// <summary>All objects of the contract bound in this container only, for the lifecycle managers.</summary>
        internal List<T> ResolveAllLocal<T>(Type managerType)
        {
            var context = new InjectContext(this, typeof(T))
            {
                SourceType = InjectSources.Local,
                ObjectType = managerType,
            };
            return ResolveAll(context).Where(x => x != null).Cast<T>().ToList();
        }

        // ==================================================================== GameObjects and prefabs

        public GameObject InstantiatePrefab(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform)
        {
            return InstantiatePrefabInternal(prefab, parentTransform, true, position, rotation, null);
        }

        public T InstantiatePrefabForComponent<T>(Object prefab)
        {
            return (T)(object)InstantiatePrefabForComponent(typeof(T), prefab, DefaultParent, false, null);
        }

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform)
        {
            return (T)(object)InstantiatePrefabForComponent(typeof(T), prefab, parentTransform, true, null);
        }

        private Component InstantiatePrefabForComponent(Type componentType, Object prefab, Transform parent, bool parentGiven,
            IEnumerable<object> extraArgs)
        {
            bool shouldActivate;
            GameObject copy = CreatePrefabCopyAt(prefab, parent, parentGiven, null, null, null, out shouldActivate);
            return InjectCopyForComponent(copy, componentType, InjectUtil.CreateArgList(extraArgs), shouldActivate);
        }

        private Component InjectCopyForComponent(GameObject copy, Type componentType, List<TypeValuePair> args, bool shouldActivate)
        {
            Component component = copy.GetComponentInChildren(componentType, true);
            if (component == null)
            {
                Object.Destroy(copy);
                throw new ZenjectException("Expected to find component with type '" + componentType.Name
                    + "' when instantiating prefab '" + copy.name + "'.");
            }
            InjectGameObjectForComponent(copy, component, args, null);
            if (shouldActivate) copy.SetActive(true);
            return component;
        }

        private GameObject InstantiatePrefabInternal(Object prefab, Transform parent, bool parentGiven, Vector3? position,
            Quaternion? rotation, string name)
        {
            bool shouldActivate;
            GameObject copy = CreatePrefabCopyAt(prefab, parent, parentGiven, position, rotation, name, out shouldActivate);
            InjectGameObject(copy);
            if (shouldActivate) copy.SetActive(true);
            return copy;
        }

        /// <summary>Injects every MonoBehaviour of the tree (parents first); GameObjectContexts in it build their own sub-containers.</summary>
        public void InjectGameObject(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in Context.GetInjectableMonoBehaviours(gameObject, null))
            {
                InjectExplicit(behaviour, behaviour.GetType(), null, null);
            }
        }

        internal void InjectGameObjectForComponent(GameObject gameObject, Component target, List<TypeValuePair> args,
            InjectContext parentContext)
        {
            bool targetDone = false;
            foreach (MonoBehaviour behaviour in Context.GetInjectableMonoBehaviours(gameObject, null))
            {
                if (ReferenceEquals(behaviour, target))
                {
                    InjectExplicit(behaviour, behaviour.GetType(), args, parentContext);
                    targetDone = true;
                }
                else
                {
                    InjectExplicit(behaviour, behaviour.GetType(), null, null);
                }
            }
            if (!targetDone && args != null && args.Count > 0)
            {
                // The component sits inside a nested context (or is not a MonoBehaviour): inject it with the arguments here.
                InjectExplicit(target, target.GetType(), args, parentContext);
            }
        }

        /// <summary>Instantiates the prefab inactive; the caller injects the copy, then activates it if the prefab was active.</summary>
        internal GameObject CreatePrefabCopy(Object prefab, ItemSpec spec, InjectContext context, Type concreteType, out bool shouldActivate)
        {
            Transform parent = GetTransformGroup(spec, context);
            return CreatePrefabCopyAt(prefab, parent, true, null, null, spec.GameObjectName, out shouldActivate);
        }

        private GameObject CreatePrefabCopyAt(Object prefab, Transform parent, bool parentGiven, Vector3? position,
            Quaternion? rotation, string name, out bool shouldActivate)
        {
            GameObject prefabObject = prefab as GameObject;
            if (prefabObject == null && prefab is Component) prefabObject = ((Component)prefab).gameObject;
            if (prefabObject == null)
            {
                throw new ZenjectException("Cannot instantiate prefab: " + (ReferenceEquals(prefab, null) ? "null" : "'" + prefab + "' is not a GameObject") + ".");
            }
            // A null parent means the default parent (a GameObjectContext's own transform, the project context...).
            if (!parentGiven || ReferenceEquals(parent, null) || parent == null) parent = DefaultParent;
            bool wasActive = prefabObject.activeSelf;
            GameObject copy;
            if (wasActive) prefabObject.SetActive(false);
            try
            {
                if (position.HasValue)
                {
                    copy = Object.Instantiate(prefabObject, position.Value, rotation ?? Quaternion.identity, parent);
                }
                else
                {
                    copy = Object.Instantiate(prefabObject, parent, false);
                }
            }
            finally
            {
                if (wasActive) prefabObject.SetActive(true);
            }
            if (parent == null) MoveToContextScene(copy);
            if (name != null) copy.name = name;
            shouldActivate = wasActive;
            return copy;
        }

        /// <summary>An inactive new GameObject under the binding's parent; the caller activates it after injection.</summary>
        internal GameObject CreateEmptyGameObject(ItemSpec spec, InjectContext context, Type componentType)
        {
            var gameObject = new GameObject(spec.GameObjectName ?? componentType.Name);
            gameObject.SetActive(false);
            Transform parent = GetTransformGroup(spec, context);
            if (parent != null) gameObject.transform.SetParent(parent, false);
            else MoveToContextScene(gameObject);
            return gameObject;
        }

        private Transform GetTransformGroup(ItemSpec spec, InjectContext context)
        {
            if (spec.ParentTransformGetter != null)
            {
                return spec.ParentTransformGetter(context ?? new InjectContext(this, typeof(Transform)));
            }
            if (!ReferenceEquals(spec.ParentTransform, null)) return spec.ParentTransform;
            return DefaultParent;
        }

        // A root object made for a scene context belongs to that context's scene, not to whichever scene is active.
        private void MoveToContextScene(GameObject gameObject)
        {
            Context context = NearestContext;
            if (context == null || context is ProjectContext) return;
            if (gameObject.scene == context.gameObject.scene) return;
            gameObject.transform.SetParent(context.transform, false);
            gameObject.transform.SetParent(null, false);
        }

        internal Context NearestContext
        {
            get
            {
                for (DiContainer c = this; c != null; c = c._parent)
                {
                    if (c.Context != null) return c.Context;
                }
                return null;
            }
        }

        /// <summary>The GameObjects "in the hierarchy" of the nearest context (FromComponentsInHierarchy).</summary>
        internal IEnumerable<GameObject> GetContextRootGameObjects()
        {
            Context context = NearestContext;
            return context == null ? Enumerable.Empty<GameObject>() : context.GetRootGameObjects();
        }

        // ==================================================================== sub-containers

        internal DiContainer CreateSubContainerFor(ItemSpec spec, InjectContext context, List<TypeValuePair> args, Type concreteType)
        {
            switch (spec.SubContainerKind)
            {
                case SubContainerKinds.ByInstaller:
                {
                    DiContainer subContainer = CreateSubContainer();
                    var installer = (InstallerBase)subContainer.InstantiateExplicit(spec.InstallerType, args);
                    installer.InstallBindings();
                    subContainer.ResolveRoots();
                    return subContainer;
                }
                case SubContainerKinds.ByNewPrefabInstaller:
                {
                    bool shouldActivate;
                    GameObject copy = CreatePrefabCopy(spec.Prefab, spec, context, concreteType, out shouldActivate);
                    GameObjectContext goContext = copy.GetComponent<GameObjectContext>() ?? copy.AddComponent<GameObjectContext>();
                    Type installerType = spec.InstallerType;
                    List<TypeValuePair> installerArgs = args;
                    goContext.AddInstallMethod(subContainer =>
                    {
                        var installer = (InstallerBase)subContainer.InstantiateExplicit(installerType, installerArgs);
                        installer.InstallBindings();
                    });
                    InjectExplicit(goContext, goContext.GetType(), null, context);
                    if (shouldActivate) copy.SetActive(true);
                    return goContext.Container;
                }
            }
            throw new ZenjectException("Unknown sub-container kind.");
        }

        // ==================================================================== signals

        internal bool SignalBusInChain
        {
            get
            {
                for (DiContainer c = this; c != null; c = c._parent)
                {
                    if (c.HasSignalBus) return true;
                }
                return false;
            }
        }

        /// <summary>Gives this container its own SignalBus (SignalBusInstaller.Install; automatic in sub-containers).</summary>
        internal void InstallSignalBus()
        {
            if (HasSignalBus) return;
            HasSignalBus = true;
            DiContainer container = this;
            Bind<SignalBus>().FromMethod(ctx => SignalBus.CreateFor(container)).AsCached();
        }

        /// <summary>Declares a signal in this container. Firing or subscribing to an undeclared signal throws.</summary>
        public SignalDeclarationBinder DeclareSignal<TSignal>()
        {
            return DeclareSignal(typeof(TSignal));
        }

        public SignalDeclarationBinder DeclareSignal(Type signalType)
        {
            if (SignalDeclarations.ContainsKey(signalType))
            {
                throw new ZenjectException("Signal '" + signalType.FullName + "' was declared twice in the same container.");
            }
            var declaration = new SignalDeclaration();
            SignalDeclarations.Add(signalType, declaration);
            return new SignalDeclarationBinder();
        }

        internal SignalDeclaration FindSignalDeclaration(Type signalType)
        {
            for (DiContainer c = this; c != null; c = c._parent)
            {
                SignalDeclaration declaration;
                if (c.SignalDeclarations.TryGetValue(signalType, out declaration)) return declaration;
            }
            return null;
        }

        // ==================================================================== factories

        public ConcreteIdBinderGeneric<TValue> BindFactory<TValue, TFactory>()
            where TFactory : PlaceholderFactory<TValue>
        {
            return BindFactoryInternal<TValue, TFactory>();
        }

        public ConcreteIdBinderGeneric<TValue> BindFactory<TParam1, TValue, TFactory>()
            where TFactory : PlaceholderFactory<TParam1, TValue>
        {
            return BindFactoryInternal<TValue, TFactory>();
        }

        public ConcreteIdBinderGeneric<TValue> BindFactory<TParam1, TParam2, TValue, TFactory>()
            where TFactory : PlaceholderFactory<TParam1, TParam2, TValue>
        {
            return BindFactoryInternal<TValue, TFactory>();
        }

        public ConcreteIdBinderGeneric<TValue> BindFactory<TParam1, TParam2, TParam3, TValue, TFactory>()
            where TFactory : PlaceholderFactory<TParam1, TParam2, TParam3, TValue>
        {
            return BindFactoryInternal<TValue, TFactory>();
        }

        public ConcreteIdBinderGeneric<TValue> BindFactory<TParam1, TParam2, TParam3, TParam4, TValue, TFactory>()
            where TFactory : PlaceholderFactory<TParam1, TParam2, TParam3, TParam4, TValue>
        {
            return BindFactoryInternal<TValue, TFactory>();
        }

        public ConcreteIdBinderGeneric<TValue> BindFactory<TParam1, TParam2, TParam3, TParam4, TParam5, TValue, TFactory>()
            where TFactory : PlaceholderFactory<TParam1, TParam2, TParam3, TParam4, TParam5, TValue>
        {
            return BindFactoryInternal<TValue, TFactory>();
        }

        public ConcreteIdBinderGeneric<TValue> BindFactory<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TValue, TFactory>()
            where TFactory : PlaceholderFactory<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TValue>
        {
            return BindFactoryInternal<TValue, TFactory>();
        }
    }
}
