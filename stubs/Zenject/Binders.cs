// Stand-in for Zenject's fluent binding syntax (Zenject): To/From*/As*/When*/WithId/NonLazy/UnderTransform and pool sizes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>
    /// The fluent binder returned by Bind, BindInterfacesAndSelfTo, BindInstance, BindFactory and
    /// BindMemoryPool. Scope, id, condition and laziness apply to the bound object (for factories and
    /// pools: the factory or pool); To and the From* methods say how the objects (items) are made.
    /// </summary>
    public class ConcreteIdBinderGeneric<TContract>
    {
        internal readonly BindInfo Info;
        internal readonly ItemSpec Target;

        internal ConcreteIdBinderGeneric(BindInfo info, ItemSpec target)
        {
            Info = info;
            Target = target;
        }

        internal DiContainer Container { get { return Info.Container; } }

        // ---- id, concrete type ----

        public ConcreteIdBinderGeneric<TContract> WithId(object identifier)
        {
            Info.Identifier = identifier;
            return this;
        }

        public ConcreteIdBinderGeneric<TConcrete> To<TConcrete>()
            where TConcrete : TContract
        {
            Target.ConcreteType = typeof(TConcrete);
            return new ConcreteIdBinderGeneric<TConcrete>(Info, Target);
        }

        // ---- sources ----

        public ConcreteIdBinderGeneric<TContract> FromInstance(TContract instance)
        {
            SetKind(SourceKinds.Instance);
            Target.Instance = instance;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromMethod(Func<InjectContext, TContract> method)
        {
            SetKind(SourceKinds.Method);
            Target.Method = ctx => method(ctx);
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromResolveGetter<TObj>(Func<TObj, TContract> method)
        {
            return FromResolveGetter<TObj>(null, method);
        }

        public ConcreteIdBinderGeneric<TContract> FromResolveGetter<TObj>(object identifier, Func<TObj, TContract> method)
        {
            DiContainer container = Container;
            SetKind(SourceKinds.Method);
            Target.Method = ctx => method((TObj)container.Resolve(ctx.CreateSubContext(typeof(TObj), identifier)));
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromResolveGetter<TObj, TResult>(Func<TObj, TResult> method)
            where TResult : TContract
        {
            return FromResolveGetter<TObj, TResult>(null, method);
        }

        public ConcreteIdBinderGeneric<TContract> FromResolveGetter<TObj, TResult>(object identifier, Func<TObj, TResult> method)
            where TResult : TContract
        {
            DiContainer container = Container;
            SetKind(SourceKinds.Method);
            Target.Method = ctx => method((TObj)container.Resolve(ctx.CreateSubContext(typeof(TObj), identifier)));
            return this;
        }

        /// <summary>Items come from a custom factory: IFactory&lt;..., TContract&gt;.Create(args).</summary>
        public ConcreteIdBinderGeneric<TContract> FromFactory<TFactory>()
        {
            SetKind(SourceKinds.CustomFactory);
            Target.CustomFactoryType = typeof(TFactory);
            return this;
        }

        /// <summary>Instantiates the prefab (inactive, injected, then activated) and returns its component of the concrete type.</summary>
        public ConcreteIdBinderGeneric<TContract> FromComponentInNewPrefab(Object prefab)
        {
            SetKind(SourceKinds.ComponentInNewPrefab);
            Target.Prefab = RequirePrefab(prefab);
            return this;
        }

        /// <summary>Instantiates the prefab and adds a new component of the concrete type to its root.</summary>
        public ConcreteIdBinderGeneric<TContract> FromNewComponentOnNewPrefab(Object prefab)
        {
            SetKind(SourceKinds.NewComponentOnNewPrefab);
            Target.Prefab = RequirePrefab(prefab);
            return this;
        }

        /// <summary>Adds a new component of the concrete type to an existing GameObject, then injects it.</summary>
        public ConcreteIdBinderGeneric<TContract> FromNewComponentOn(GameObject gameObject)
        {
            SetKind(SourceKinds.NewComponentOn);
            Target.TargetGameObject = gameObject;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromNewComponentOn(Func<InjectContext, GameObject> gameObjectGetter)
        {
            SetKind(SourceKinds.NewComponentOn);
            Target.TargetGameObjectGetter = gameObjectGetter;
            return this;
        }

        /// <summary>Creates a new GameObject (under UnderTransform or the default parent) with a new component of the concrete type.</summary>
        public ConcreteIdBinderGeneric<TContract> FromNewComponentOnNewGameObject()
        {
            SetKind(SourceKinds.NewComponentOnNewGameObject);
            return this;
        }

        /// <summary>The first component of the concrete type below the MonoBehaviour being injected.</summary>
        public ConcreteIdBinderGeneric<TContract> FromComponentInChildren(bool includeInactive = true)
        {
            SetKind(SourceKinds.MethodMultiple);
            Target.MethodMultiple = (ctx, concrete) =>
            {
                Component owner = RequireInjectedComponent(ctx, "FromComponentInChildren");
                Component found = owner.GetComponentsInChildren(concrete, includeInactive)
                    .FirstOrDefault(c => !ReferenceEquals(c, owner));
                return found == null ? new object[0] : new object[] { found };
            };
            return this;
        }

        /// <summary>All components of the concrete type below the MonoBehaviour being injected.</summary>
        public ConcreteIdBinderGeneric<TContract> FromComponentsInChildren(Func<TContract, bool> predicate = null, bool includeInactive = true)
        {
            SetKind(SourceKinds.MethodMultiple);
            Target.MethodMultiple = (ctx, concrete) =>
            {
                Component owner = RequireInjectedComponent(ctx, "FromComponentsInChildren");
                IEnumerable<Component> found = owner.GetComponentsInChildren(concrete, includeInactive)
                    .Where(c => !ReferenceEquals(c, owner));
                if (predicate != null) found = found.Where(c => predicate((TContract)(object)c));
                return found.Cast<object>().ToList();
            };
            return this;
        }

        /// <summary>All components of the concrete type in the hierarchy of the nearest context (its scene, or its GameObject).</summary>
        public ConcreteIdBinderGeneric<TContract> FromComponentsInHierarchy(Func<TContract, bool> predicate = null, bool includeInactive = true)
        {
            SetKind(SourceKinds.MethodMultiple);
            Target.MethodMultiple = (ctx, concrete) =>
            {
                DiContainer container = ctx.Container ?? Info.Container;
                var found = new List<object>();
                foreach (GameObject root in container.GetContextRootGameObjects())
                {
                    foreach (Component c in root.GetComponentsInChildren(concrete, includeInactive))
                    {
                        if (ReferenceEquals(c, ctx.ObjectInstance)) continue;
                        if (predicate != null && !predicate((TContract)(object)c)) continue;
                        found.Add(c);
                    }
                }
                return found;
            };
            return this;
        }

        /// <summary>The first component of the concrete type in the hierarchy of the nearest context.</summary>
        public ConcreteIdBinderGeneric<TContract> FromComponentInHierarchy(bool includeInactive = true)
        {
            FromComponentsInHierarchy(null, includeInactive);
            Func<InjectContext, Type, IEnumerable<object>> all = Target.MethodMultiple;
            Target.MethodMultiple = (ctx, concrete) => all(ctx, concrete).Take(1);
            return this;
        }

        public SubContainerBinder<TContract> FromSubContainerResolve()
        {
            return FromSubContainerResolve(null);
        }

        public SubContainerBinder<TContract> FromSubContainerResolve(object subIdentifier)
        {
            SetKind(SourceKinds.SubContainer);
            Target.SubIdentifier = subIdentifier;
            return new SubContainerBinder<TContract>(this);
        }

        // ---- GameObject placement ----

        public ConcreteIdBinderGeneric<TContract> UnderTransform(Transform parent)
        {
            Target.ParentTransform = parent;
            Target.ParentTransformGetter = null;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> UnderTransform(Func<InjectContext, Transform> parentGetter)
        {
            Target.ParentTransformGetter = parentGetter;
            Target.ParentTransform = null;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> WithGameObjectName(string gameObjectName)
        {
            Target.GameObjectName = gameObjectName;
            return this;
        }

        // ---- scope ----

        public ConcreteIdBinderGeneric<TContract> AsSingle()
        {
            Info.Scope = ScopeTypes.Singleton;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> AsCached()
        {
            Info.Scope = ScopeTypes.Cached;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> AsTransient()
        {
            Info.Scope = ScopeTypes.Transient;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> NonLazy()
        {
            Info.NonLazy = true;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> Lazy()
        {
            Info.NonLazy = false;
            return this;
        }

        // ---- conditions ----

        /// <summary>Only for injection into T or a class derived from (or implementing) T.</summary>
        public ConcreteIdBinderGeneric<TContract> WhenInjectedInto<T>()
        {
            return WhenInjectedInto(typeof(T));
        }

        public ConcreteIdBinderGeneric<TContract> WhenInjectedInto(params Type[] targets)
        {
            Info.Condition = ctx => ctx.ObjectType != null && targets.Any(t => t.IsAssignableFrom(ctx.ObjectType));
            return this;
        }

        // ---- arguments ----

        /// <summary>Extra values matched by type to the constructor and inject members of the created object.</summary>
        public ConcreteIdBinderGeneric<TContract> WithArguments(params object[] args)
        {
            Target.Arguments.AddRange(InjectUtil.CreateArgList(args));
            return this;
        }

        // ---- memory pools ----

        public ConcreteIdBinderGeneric<TContract> WithInitialSize(int size)
        {
            PoolSettings.InitialSize = size;
            return this;
        }

        private MemoryPoolSettings PoolSettings
        {
            get
            {
                if (Info.Spec.Kind != SourceKinds.MemoryPool)
                {
                    throw new ZenjectException("Pool sizes can only be given to BindMemoryPool (" + Info.Describe() + ").");
                }
                return Info.Spec.PoolSettings;
            }
        }

        // ---- helpers ----

        private void SetKind(SourceKinds kind)
        {
            Target.Kind = kind;
        }

        private Object RequirePrefab(Object prefab)
        {
            if (ReferenceEquals(prefab, null) || prefab == null)
            {
                throw new ZenjectException("Null prefab given to " + Info.Describe() + ".");
            }
            return prefab;
        }

        private static Component RequireInjectedComponent(InjectContext ctx, string method)
        {
            Component owner = ctx.ObjectInstance as Component;
            if (owner == null)
            {
                throw new ZenjectException("Cannot use " + method + " to inject into '"
                    + (ctx.ObjectType == null ? "(no object)" : ctx.ObjectType.Name)
                    + "': it looks below the MonoBehaviour being injected, and there is none here.");
            }
            return owner;
        }
    }

    /// <summary>FromSubContainerResolve(): how the sub-container is built.</summary>
    public class SubContainerBinder<TContract>
    {
        private readonly ConcreteIdBinderGeneric<TContract> _parent;

        internal SubContainerBinder(ConcreteIdBinderGeneric<TContract> parent)
        {
            _parent = parent;
        }

        /// <summary>A new sub-container installed by TInstaller; factory arguments are injected into the installer.</summary>
        public ConcreteIdBinderGeneric<TContract> ByInstaller<TInstaller>()
            where TInstaller : InstallerBase
        {
            return ByInstaller(typeof(TInstaller));
        }

        public ConcreteIdBinderGeneric<TContract> ByInstaller(Type installerType)
        {
            _parent.Target.SubContainerKind = SubContainerKinds.ByInstaller;
            _parent.Target.InstallerType = installerType;
            return _parent;
        }

        /// <summary>
        /// Instantiates the prefab with a GameObjectContext (the prefab's own, or a new one on its root),
        /// installs TInstaller into it (factory arguments injected into the installer) besides the
        /// context's own installers, and resolves from that context.
        /// </summary>
        public ConcreteIdBinderGeneric<TContract> ByNewPrefabInstaller<TInstaller>(Object prefab)
            where TInstaller : InstallerBase
        {
            return ByNewPrefabInstaller(prefab, typeof(TInstaller));
        }

        public ConcreteIdBinderGeneric<TContract> ByNewPrefabInstaller(Object prefab, Type installerType)
        {
            if (ReferenceEquals(prefab, null) || prefab == null)
            {
                throw new ZenjectException("Null prefab given to ByNewPrefabInstaller<" + installerType.Name + ">.");
            }
            _parent.Target.SubContainerKind = SubContainerKinds.ByNewPrefabInstaller;
            _parent.Target.InstallerType = installerType;
            _parent.Target.Prefab = prefab;
            return _parent;
        }
    }
}
