// Stand-in for Zenject's contexts (Zenject): Context, ProjectContext, SceneContext and GameObjectContext build and run containers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>
    /// A MonoBehaviour that owns a container: it installs its installers (code installers, then
    /// ScriptableObjectInstallers, then MonoInstallers, then installer prefabs), injects the
    /// MonoBehaviours of its hierarchy and runs a kernel for its IInitializable/ITickable/IDisposable.
    /// </summary>
    public abstract class Context : MonoBehaviour
    {
        [SerializeField]
        private List<MonoInstaller> _installers = new List<MonoInstaller>();

        [SerializeField]
        private List<MonoInstaller> _installerPrefabs = new List<MonoInstaller>();

        [SerializeField]
        private List<ScriptableObjectInstaller> _scriptableObjectInstallers = new List<ScriptableObjectInstaller>();

        private readonly List<Action<DiContainer>> _installMethods = new List<Action<DiContainer>>();

        /// <summary>MonoInstallers (components) installed by this context.</summary>
        public IEnumerable<MonoInstaller> Installers
        {
            get { return _installers; }
            set { _installers = value == null ? new List<MonoInstaller>() : value.ToList(); }
        }

        /// <summary>Prefabs whose root MonoInstaller is instantiated under this context and installed.</summary>
        public IEnumerable<MonoInstaller> InstallerPrefabs
        {
            get { return _installerPrefabs; }
            set { _installerPrefabs = value == null ? new List<MonoInstaller>() : value.ToList(); }
        }

        public IEnumerable<ScriptableObjectInstaller> ScriptableObjectInstallers
        {
            get { return _scriptableObjectInstallers; }
            set { _scriptableObjectInstallers = value == null ? new List<ScriptableObjectInstaller>() : value.ToList(); }
        }

        public abstract DiContainer Container { get; }

        /// <summary>The GameObjects searched by FromComponentsInHierarchy for bindings of this context.</summary>
        public abstract IEnumerable<GameObject> GetRootGameObjects();

        internal void AddInstallMethod(Action<DiContainer> installMethod)
        {
            _installMethods.Add(installMethod);
        }

        /// <summary>Binds the context itself and its lifecycle managers, then queues its MonoBehaviours for injection.</summary>
        internal KernelManagers PrepareContainer(DiContainer container, IEnumerable<MonoBehaviour> injectables)
        {
            container.Context = this;
            container.Bind(typeof(Context), GetType()).FromInstance(this);
            var managers = new KernelManagers();
            managers.Bind(container);
            foreach (MonoBehaviour behaviour in injectables)
            {
                container.QueueForInject(behaviour);
            }
            return managers;
        }

        internal void InstallInstallers(DiContainer container)
        {
            foreach (Action<DiContainer> method in _installMethods)
            {
                method(container);
            }
            foreach (ScriptableObjectInstaller installer in _scriptableObjectInstallers)
            {
                if (installer == null) throw new ZenjectException("Found null ScriptableObjectInstaller in context '" + name + "'.");
                container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (MonoInstaller installer in AllMonoInstallers())
            {
                container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (MonoInstaller installerPrefab in _installerPrefabs)
            {
                if (installerPrefab == null) throw new ZenjectException("Found null installer prefab in context '" + name + "'.");
                GameObject installerObject = Object.Instantiate(installerPrefab.gameObject);
                installerObject.transform.SetParent(transform, false);
                MonoInstaller installer = installerObject.GetComponent<MonoInstaller>();
                container.Inject(installer);
                installer.InstallBindings();
            }
        }

        // The listed MonoInstallers, then (a convenience for prefab data) any other MonoInstaller on the context's own GameObject.
        private IEnumerable<MonoInstaller> AllMonoInstallers()
        {
            var result = new List<MonoInstaller>();
            foreach (MonoInstaller installer in _installers)
            {
                if (installer == null) throw new ZenjectException("Found null MonoInstaller in context '" + name + "'.");
                result.Add(installer);
            }
            foreach (MonoInstaller installer in GetComponents<MonoInstaller>())
            {
                if (!result.Contains(installer)) result.Add(installer);
            }
            return result;
        }

        /// <summary>
        /// Resolves the lifecycle objects, adds the kernel, then resolves NonLazy bindings and queued injections: the
        /// kernel is added before the GameObjectContexts it injects add theirs, so it starts and ticks before them
        /// (Zenject gives its kernels an early script execution order).
        /// </summary>
        internal void ResolveAndStartKernel<TKernel>(DiContainer container, KernelManagers managers)
            where TKernel : MonoKernel
        {
            managers.Gather(container);
            var kernel = gameObject.AddComponent<TKernel>();
            kernel.SetManagers(managers);
            container.ResolveRoots();
        }

        /// <summary>
        /// The MonoBehaviours of a tree in injection order: parents before children (a GameObject's components in
        /// order, then its children in order), so a map object's states find their controller injected. A
        /// GameObjectContext other than the owner stands for its whole subtree, which it injects itself.
        /// </summary>
        internal static List<MonoBehaviour> GetInjectableMonoBehaviours(GameObject root, Context owner)
        {
            var result = new List<MonoBehaviour>();
            Collect(root, owner, result);
            return result;
        }

        private static void Collect(GameObject gameObject, Context owner, List<MonoBehaviour> result)
        {
            if (gameObject == null) return;
            MonoBehaviour[] behaviours = gameObject.GetComponents<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour is GameObjectContext && !ReferenceEquals(behaviour, owner))
                {
                    result.Add(behaviour);
                    return;
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour == null || behaviour is Context || behaviour is MonoKernel) continue;
                result.Add(behaviour);
            }
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                Collect(gameObject.transform.GetChild(i).gameObject, owner, result);
            }
        }
    }

    /// <summary>
    /// The root context, created once from the "ProjectContext" resource prefab (or empty when there is
    /// none) and kept across scene loads. Scene contexts use its container as their parent.
    /// </summary>
    public class ProjectContext : Context
    {
        public const string ProjectContextResourcePath = "ProjectContext";

        private static ProjectContext s_Instance;

        static ProjectContext()
        {
            EngineLoop.Resetting += ResetStatics;
        }

        private DiContainer _container;

        public override DiContainer Container { get { return _container; } }

        /// <summary>The project context, created and installed on first use.</summary>
        public static ProjectContext Instance
        {
            get
            {
                if (s_Instance == null) InstantiateAndInitialize();
                return s_Instance;
            }
        }

        public override IEnumerable<GameObject> GetRootGameObjects()
        {
            return new[] { gameObject };
        }

        private static void InstantiateAndInitialize()
        {
            var prefab = Resources.Load(ProjectContextResourcePath) as GameObject;
            GameObject instanceObject;
            bool shouldActivate;
            if (prefab == null)
            {
                instanceObject = new GameObject("ProjectContext");
                instanceObject.SetActive(false);
                instanceObject.AddComponent<ProjectContext>();
                shouldActivate = true;
            }
            else
            {
                shouldActivate = prefab.activeSelf;
                if (shouldActivate) prefab.SetActive(false);
                try
                {
                    instanceObject = Object.Instantiate(prefab);
                }
                finally
                {
                    if (shouldActivate) prefab.SetActive(true);
                }
                instanceObject.name = "ProjectContext";
            }
            ProjectContext context = instanceObject.GetComponent<ProjectContext>();
            if (context == null)
            {
                Object.Destroy(instanceObject);
                throw new ZenjectException("The '" + ProjectContextResourcePath + "' resource has no ProjectContext component on its root.");
            }
            Object.DontDestroyOnLoad(instanceObject);
            s_Instance = context;
            try
            {
                context.Initialize();
            }
            catch
            {
                s_Instance = null;
                Object.Destroy(instanceObject);
                throw;
            }
            if (shouldActivate) instanceObject.SetActive(true);
        }

        private void Initialize()
        {
            _container = new DiContainer();
            _container.DefaultParent = transform;
            KernelManagers managers = PrepareContainer(_container, GetInjectableMonoBehaviours(gameObject, this));
            InstallInstallers(_container);
            ResolveAndStartKernel<ProjectKernel>(_container, managers);
        }

        private static void ResetStatics()
        {
            s_Instance = null;
            SceneContext.ExtraBindingsInstallMethod = null;
            SceneContext.ExtraBindingsLateInstallMethod = null;
        }
    }

    /// <summary>
    /// The context of a scene: on Awake (unless autoRun is off, then on Run()) it creates a
    /// container under the project container, installs its installers (with the static
    /// ExtraBindingsInstallMethod before and ExtraBindingsLateInstallMethod after them; each is
    /// used once and then cleared), injects the MonoBehaviours of its scene and starts its kernel.
    /// </summary>
    public class SceneContext : Context
    {
        /// <summary>Called with the scene container before the installers of the next scene context that runs; then cleared.</summary>
        public static Action<DiContainer> ExtraBindingsInstallMethod;

        /// <summary>Called with the scene container after the installers of the next scene context that runs; then cleared.</summary>
        public static Action<DiContainer> ExtraBindingsLateInstallMethod;

        static SceneContext()
        {
            // Makes sure the statics are cleared on EngineLoop.Reset even before any project context exists.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ProjectContext).TypeHandle);
        }

        [SerializeField]
        private bool _autoRun = true;

        [SerializeField]
        private bool _parentNewObjectsUnderSceneContext;

        private DiContainer _container;
        private bool _hasRun;

        public override DiContainer Container { get { return _container; } }

        /// <summary>When set, new GameObjects of this context go under the SceneContext object instead of the scene root.</summary>
        public bool ParentNewObjectsUnderSceneContext
        {
            get { return _parentNewObjectsUnderSceneContext; }
            set { _parentNewObjectsUnderSceneContext = value; }
        }

        public void Awake()
        {
            if (_autoRun) Run();
        }

        public void Run()
        {
            if (_hasRun) throw new ZenjectException("SceneContext.Run was called twice.");
            _hasRun = true;
            DiContainer parent = ProjectContext.Instance.Container;
            _container = parent.CreateSubContainer();
            _container.DefaultParent = _parentNewObjectsUnderSceneContext ? transform : null;

            var injectables = new List<MonoBehaviour>();
            foreach (GameObject root in GetRootGameObjects())
            {
                injectables.AddRange(GetInjectableMonoBehaviours(root, this));
            }
            KernelManagers managers = PrepareContainer(_container, injectables);

            Action<DiContainer> extra = ExtraBindingsInstallMethod;
            ExtraBindingsInstallMethod = null;
            if (extra != null) extra(_container);

            InstallInstallers(_container);

            Action<DiContainer> extraLate = ExtraBindingsLateInstallMethod;
            ExtraBindingsLateInstallMethod = null;
            if (extraLate != null) extraLate(_container);

            ResolveAndStartKernel<SceneKernel>(_container, managers);
        }

        public override IEnumerable<GameObject> GetRootGameObjects()
        {
            Scene scene = gameObject.scene;
            return scene.IsValid() ? scene.GetRootGameObjects() : new[] { transform.root.gameObject };
        }
    }

    /// <summary>
    /// A sub-container for a GameObject and its children. It is built when the container that
    /// injects its GameObject (scene context, prefab instantiation) injects it: its own installers
    /// are installed into a child container of that one, and it injects the MonoBehaviours below it.
    /// </summary>
    public class GameObjectContext : Context
    {
        private DiContainer _container;

        public override DiContainer Container { get { return _container; } }

        [Inject]
        public void Construct(DiContainer parentContainer)
        {
            if (_container != null) return;
            _container = parentContainer.CreateSubContainer();
            _container.DefaultParent = transform;
            KernelManagers managers = PrepareContainer(_container, GetInjectableMonoBehaviours(gameObject, this));
            InstallInstallers(_container);
            ResolveAndStartKernel<DefaultGameObjectKernel>(_container, managers);
            // As in Zenject, one made at run time (by a factory) initializes at once; one placed in a loading scene at its Start.
            if (parentContainer.Managers != null && parentContainer.Managers.Initializables.HasInitialized) GetComponent<DefaultGameObjectKernel>().Initialize();
        }

        public override IEnumerable<GameObject> GetRootGameObjects()
        {
            return new[] { gameObject };
        }
    }
}
