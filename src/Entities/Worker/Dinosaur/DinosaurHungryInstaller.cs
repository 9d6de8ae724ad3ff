/*
 * Configures the dependency container for a hungry dinosaur worker by overriding the base worker
 * installer's binding steps. The controller and view are bound as singletons, with the view taken
 * from the prefab's children. The renderer groups, skeleton components and animator event listener
 * are all resolved through that view, so it must exist under this object. Factories for
 * hungry-interaction and food-waiting tasks are added on top of the base ones, and the
 * availability signals are declared here.
 */
using Game.Managers.AudioManager;
using UnityEngine;
using Zenject;

using Game.Systems.AISystem.Interfaces;
using Game.Entities.Interactable;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.TaskManager;
using Game.Entities.Interactable.Signals;
using Game.Managers.InputManager;
using Game.Managers.SaveManager;
using Spine.Unity;
using Game.Entities.Worker.Interfaces;
using Game.Entities.Worker.Handlers;
using Game.Entities.Enums;
using Game.Systems.AISystem.Tasks;
using System.Linq;

namespace Game.Entities.Worker.Dinosaur
{
    public class DinosaurHungryInstaller : WorkerInstaller
    {
        protected override void BindWorkerController()
        {
            Container.BindInterfacesAndSelfTo<DinosaurHungryController>().AsSingle();
            // The GoHomeTimeout value is visible only to DinosaurHungryController, under that id.
            Container.BindInstance(GoHomeTimeout).WithId("GoHomeTimeout").WhenInjectedInto<DinosaurHungryController>();
        }

        protected override void BindWorkerView()
        {
            Container.BindInterfacesAndSelfTo<DinosaurHungryView>().FromMethod(x => GetComponentInChildren<DinosaurHungryView>()).AsSingle();
            // Effects are bound only when assigned; with none set, nothing is bound under that id.
            if (RunEffect != null)
            {
                Container.BindInstance(RunEffect).WithId("RunEffect").WhenInjectedInto<DinosaurHungryView>();
            }
            if (TeleportationEffect != null)
            {
                Container.BindInstance(TeleportationEffect).WithId("TeleportEffect").WhenInjectedInto<DinosaurHungryView>();
            }

            // Every ISkeletonComponent under the view, supplied only to WorkerView.
            Container.Bind<ISkeletonComponent[]>().FromMethod(x => x.Container.Resolve<DinosaurHungryView>().GetComponentsInChildren<ISkeletonComponent>().ToArray()).WhenInjectedInto<WorkerView>();
            // Child objects named up_right, down_right and down must exist under the view, since
            // Find returns null for a missing name and the next call would then throw; disabled
            // renderers are left out of each group.
            Container.Bind<Renderer[]>().WithId("TopRightRenderers").FromMethod(x => x.Container.Resolve<DinosaurHungryView>().transform.Find("up_right").GetComponentsInChildren<Renderer>().Where(r => r.enabled).ToArray()).WhenInjectedInto<DinosaurHungryView>();
            Container.Bind<Renderer[]>().WithId("BottomRightRenderers").FromMethod(x => x.Container.Resolve<DinosaurHungryView>().transform.Find("down_right").GetComponentsInChildren<Renderer>().Where(r => r.enabled).ToArray()).WhenInjectedInto<DinosaurHungryView>();
            Container.Bind<Renderer[]>().WithId("BottomRenderers").FromMethod(x => x.Container.Resolve<DinosaurHungryView>().transform.Find("down").GetComponentsInChildren<Renderer>().Where(r => r.enabled).ToArray()).WhenInjectedInto<DinosaurHungryView>();    
            
            // NonLazy creates the animation controller when the container starts rather than on
            // first request.
            Container.BindInterfacesAndSelfTo<WorkerAnimationController>().AsSingle().NonLazy();
            // The listener is added as a new component on the view's GameObject; AsSingle makes
            // this happen once for all consumers.
            Container.BindInterfacesAndSelfTo<WorkerAnimatorEventListener>().FromResolveGetter<DinosaurHungryView, WorkerAnimatorEventListener>(x => x.gameObject.AddComponent<WorkerAnimatorEventListener>()).AsSingle();
        }

        protected override void SetupTaskFactories()
        {
            base.SetupTaskFactories();
            // Both interact task factories take the same six arguments and differ only in the task
            // type they build.
            Container.BindFactory<IHungryProvider, float, float, IInteractableTarget, Systems.AISystem.Interfaces.IAIFacade, Managers.TaskManager.Task, AIInteractHungryTask, AIInteractHungryTask.Factory>();
            Container.BindFactory<IHungryProvider, float, float, IInteractableTarget, Systems.AISystem.Interfaces.IAIFacade, Managers.TaskManager.Task, AISecondaryInteractHungryTask, AISecondaryInteractHungryTask.Factory>();
            Container.BindFactory<IHungryProvider, AIWaitFoodTask, AIWaitFoodTask.Factory>();
        }

        /// <summary>
        /// Does not call the base version, so this method binds only these three handlers.
        /// </summary>
        protected override void BindHandlers()
        {
            Container.BindInterfacesAndSelfTo<WorkerGameStartHandler>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<WorkerGameOverHandler>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<WorkerPlayingHandler>().AsSingle().NonLazy();
        }

        protected override void DeclareSignals()
        {
            Container.DeclareSignal<AviabilityChangedSignal>();
            Container.DeclareSignal<PathAviabilityChangedSignal>();
            Container.DeclareSignal<ResourcesAviabilityChangedSignal>();
        }

        protected override EWorkerType GetWorkerType() => EWorkerType.Odysseus;
    }
}
