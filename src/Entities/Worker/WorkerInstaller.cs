/*
 * Installs one worker's bindings into its own Zenject container. Components already on the
 * GameObject, such as the facade, view, transform, collider and animators, are bound from the
 * hierarchy. The model, controllers and movement are created as singletons. Inspector values for
 * speed, epsilon, go-home timeout, effects, audio and type are routed to single consumers with
 * WithId and WhenInjectedInto. Every Bind step is a virtual method, so a subclass can replace one
 * part, such as the controller, view or input handler, and keep the rest. Handlers and the
 * animation controller are NonLazy, so they are built when the container starts, not on first
 * request.
 */
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Settings;
using Game.Entities.Worker.Handlers;
using Game.Managers.GameManager;
using Game.Managers.PathFinding;
using Game.Managers.TaskManager;
using Game.Systems.AISystem;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.AISystem.Tasks;
using Game.Entities.Interactable.Components;
using UnityEngine;
using Zenject;
using IAIFacade = Game.Systems.AISystem.Interfaces.IAIFacade;

namespace Game.Entities.Worker
{
    public class WorkerInstaller : MonoInstaller
    {
        /// <summary>
        /// Distance in world units below which the movement controller treats a waypoint as
        /// reached.
        /// </summary>
        public float Epsilon = 0.2f;
        /// <summary>
        /// Delay bound into WorkerController under the id "GoHomeTimeout".
        /// </summary>
        public float GoHomeTimeout = 2f;
        /// <summary>
        /// Base movement speed in units per second, before any multipliers.
        /// </summary>
        public float Speed = 1f;
        public GameObject RunEffect;
        public GameObject TeleportationEffect;
        public WorkerAudioSettings WorkerAudioSettings;

        /// <summary>
        /// Default type returned by GetWorkerType; subclasses may override it.
        /// </summary>
        public EWorkerType WorkerType;

        public override void InstallBindings()
        {
            SetupTaskFactories();
            BindFacade();
            BindWorkerView();

            // Transform and collider are taken from this installer's own GameObject, not created.
            Container.BindInterfacesAndSelfTo<Transform>().FromMethod(x => GetComponent<Transform>()).AsSingle();
            Container.BindInterfacesAndSelfTo<Collider2D>().FromMethod(x => GetComponent<Collider2D>()).AsSingle();
            // Collects the Animators on this object and its children; Unity's default lookup skips
            // inactive ones.
            Container.Bind<Animator[]>().FromMethod(x => GetComponentsInChildren<Animator>()).AsSingle();

            BindWorkerController();

            Container.BindInterfacesAndSelfTo<WorkerModel>().AsSingle();
            // The type reaches only WorkerModel's constructor and goes through the overridable
            // GetWorkerType.
            Container.BindInstance(GetWorkerType()).WhenInjectedInto<WorkerModel>();

            Container.BindInterfacesAndSelfTo<AIController>().AsSingle();

            Container.BindInterfacesAndSelfTo<WorkerMovementController>().AsSingle();
            // Speed and epsilon are both plain floats, so the ids "Speed" and "Epsilon" keep the
            // two fields from getting the same value.
            Container.BindInstance(Speed).WithId("Speed").WhenInjectedInto<WorkerMovementController>();
            Container.BindInstance(Epsilon).WithId("Epsilon").WhenInjectedInto<WorkerMovementController>();

            // Each worker container gets its own PathSeeker, visible only to the movement
            // controller.
            Container.BindInterfacesAndSelfTo<PathSeeker>().AsSingle().WhenInjectedInto<WorkerMovementController>();
            DeclareSignals();

            BindHandlers();
        }

        protected virtual void BindFacade()
        {
            // Binds the WorkerFacade component already on this GameObject rather than creating a
            // new one.
            Container.BindInterfacesAndSelfTo<WorkerFacade>().FromMethod(x => GetComponent<WorkerFacade>()).AsSingle();
            Container.BindInstance(WorkerAudioSettings).WhenInjectedInto<WorkerFacade>();
        }

        protected virtual void BindWorkerController()
        {
            Container.BindInterfacesAndSelfTo<WorkerController>().AsSingle();
            // nameof yields the id "GoHomeTimeout", which WorkerController must request under the
            // same id.
            Container.BindInstance(GoHomeTimeout).WithId(nameof(GoHomeTimeout)).WhenInjectedInto<WorkerController>();
        }

        protected virtual void SetupTaskFactories()
        {
            // Type arguments list the runtime parameters, then the product, then the factory type;
            // for example, an AIMoveToObjectTask is built from a GameObject, a float and a bool.
            Container.BindFactory<GameObject, float, bool, AIMoveToObjectTask, AIMoveToObjectTask.Factory>();
            Container.BindFactory<Vector3, float, bool, AIMoveToPositionTask, AIMoveToPositionTask.Factory>();
            Container.BindFactory<Vector3, bool, AIMoveToPositionWithBagTask, AIMoveToPositionWithBagTask.Factory>();
            Container.BindFactory<float, AITimeoutTask, AITimeoutTask.Factory>();
            Container.BindFactory<float, float, Interactable.Interfaces.IInteractableTarget, IAIFacade, Task,
                AIInteractTask, AIInteractTask.Factory>();
            Container.BindFactory<float, float, Interactable.Interfaces.IInteractableTarget, IAIFacade, Task,
                AISecondaryInteractTask, AISecondaryInteractTask.Factory>();
            Container.BindFactory<Task, AIWaitForOtherWorkers, AIWaitForOtherWorkers.Factory>();
            Container.BindFactory<System.Action<IAIFacade>, AIFunctionTask, AIFunctionTask.Factory>();
            Container.BindFactory<IAIFacade, AIDragTask, AIDragTask.Factory>();
            Container.BindFactory<Vector2, AIDropTask, AIDropTask.Factory>();
            Container.BindFactory<Vector2, AITeleportToPositionTask, AITeleportToPositionTask.Factory>();
        }

        protected virtual void BindWorkerView()
        {
            // The view is searched for on this object and its children.
            Container.BindInterfacesAndSelfTo<WorkerView>().FromMethod(x => GetComponentInChildren<WorkerView>()).AsSingle();
            // Effects are bound only when assigned, so an unset effect leaves nothing bound under
            // its id.
            if (RunEffect != null) Container.BindInstance(RunEffect).WithId("RunEffect").WhenInjectedInto<WorkerView>();
            if (TeleportationEffect != null) Container.BindInstance(TeleportationEffect).WithId("TeleportEffect").WhenInjectedInto<WorkerView>();

            #region Renderers

            // Each renderer group comes from a named child of the view ("up_right", "down_right",
            // "down"), keeping only renderers enabled at resolve time.
            Container.Bind<Renderer[]>().WithId("TopRightRenderers").FromMethod(x =>
            {
                var workerView = x.Container.Resolve<WorkerView>();
                var transform = workerView.transform;
                var tr = transform.Find("up_right");
                return tr.GetComponentsInChildren<Renderer>().Where(r => r.enabled).ToArray();
            }).WhenInjectedInto<WorkerView>();
            Container.Bind<Renderer[]>().WithId("BottomRightRenderers").FromMethod(x =>
            {
                var workerView = x.Container.Resolve<WorkerView>();
                var transform = workerView.transform;
                var tr = transform.Find("down_right");
                return tr.GetComponentsInChildren<Renderer>().Where(r => r.enabled).ToArray();
            }).WhenInjectedInto<WorkerView>();
            Container.Bind<Renderer[]>().WithId("BottomRenderers").FromMethod(x =>
            {
                var workerView = x.Container.Resolve<WorkerView>();
                var transform = workerView.transform;
                var tr = transform.Find("down");
                return tr.GetComponentsInChildren<Renderer>().Where(r => r.enabled).ToArray();
            }).WhenInjectedInto<WorkerView>();

            #endregion

            #region WorkerAnimationController

            // NonLazy builds the animation controller when the container starts, even if nothing
            // requests it.
            Container.BindInterfacesAndSelfTo<WorkerAnimationController>().AsSingle().NonLazy();

            #endregion

            #region WorkerAnimatorEventListener

            // The listener is added as a new component on the view's GameObject when first
            // resolved, and AsSingle limits this to one.
            Container.BindInterfacesAndSelfTo<WorkerAnimatorEventListener>().FromResolveGetter<WorkerView>(x => x.gameObject.AddComponent<WorkerAnimatorEventListener>()).AsSingle();

            #endregion
        }

        protected virtual void BindHandlers()
        {
            // All four handlers are NonLazy, so they exist from container start and can react to
            // game events.
            Container.BindInterfacesAndSelfTo<WorkerGameStartHandler>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<WorkerGameOverHandler>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<WorkerBonusHandler>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<WorkerPlayingHandler>().AsSingle().NonLazy();
            BindInputHandler();
        }

        /// <summary>
        /// Empty hook for subclasses to declare signals.
        /// </summary>
        protected virtual void DeclareSignals()
        {
        }

        protected virtual EWorkerType GetWorkerType()
        {
            return WorkerType;
        }

        /// <summary>
        /// Separate so a subclass can bind a different input handler.
        /// </summary>
        protected virtual void BindInputHandler()
        {
            Container.BindInterfacesAndSelfTo<WorkerInputHandler>().AsSingle().NonLazy();
        }
    }
}
