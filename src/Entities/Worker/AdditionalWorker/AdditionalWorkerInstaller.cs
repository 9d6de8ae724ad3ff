/*
 * Adjusts the worker bindings for an additional worker. WorkerFacade is served by the
 * AdditionalWorkerFacade component and the view by an AdditionalWorkerView child. Animation is
 * handled by AdditionalWorkerAnimationController, created eagerly. The view's three renderer
 * groups come from child objects found by name when the view is resolved.
 */
using System.Linq;
using Game.Entities.Worker.Handlers;
using Game.Systems.AISystem.Tasks;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker.AdditionalWorker
{
	public class AdditionalWorkerInstaller : WorkerInstaller
{
		protected override void BindFacade()
		{
			// Resolving WorkerFacade returns the AdditionalWorkerFacade on this object, and the
			// audio settings go only to the facade.
			Container.BindInterfacesAndSelfTo<WorkerFacade>().FromMethod(x => GetComponent<AdditionalWorkerFacade>()).AsSingle();
			Container.BindInstance(WorkerAudioSettings).WhenInjectedInto<WorkerFacade>();
		}

		protected override void BindHandlers()
		{
			// The base installer's handlers plus input.
			Container.BindInterfacesAndSelfTo<WorkerGameStartHandler>().AsSingle().NonLazy();
			Container.BindInterfacesAndSelfTo<WorkerGameOverHandler>().AsSingle().NonLazy();
			Container.BindInterfacesAndSelfTo<WorkerBonusHandler>().AsSingle().NonLazy();
			Container.BindInterfacesAndSelfTo<WorkerPlayingHandler>().AsSingle().NonLazy();

			BindInputHandler();
		}
		
		protected override void BindWorkerView()
		{
			Container.BindInterfacesAndSelfTo<WorkerView>().FromMethod(x => GetComponentInChildren<AdditionalWorkerView>()).AsSingle();
			// Effects get id bindings only when assigned, so an empty field produces no binding.
			if (RunEffect != null) Container.BindInstance(RunEffect).WithId("RunEffect").WhenInjectedInto<WorkerView>();
			if (TeleportationEffect != null) Container.BindInstance(TeleportationEffect).WithId("TeleportEffect").WhenInjectedInto<WorkerView>();
			// Each group takes the enabled renderers under the named child of the view;
			// Transform.Find returns null for a missing name, so these children must exist.
			Container.Bind<Renderer[]>().WithId("TopRightRenderers").FromMethod((x) =>
				x.Container.Resolve<WorkerView>().transform.Find("up_right").GetComponentsInChildren<Renderer>().Where(r => r.enabled).ToArray()).WhenInjectedInto<WorkerView>();

			Container.Bind<Renderer[]>().WithId("BottomRightRenderers").FromMethod((x) =>
				x.Container.Resolve<WorkerView>().transform.Find("down_right").GetComponentsInChildren<Renderer>().Where(r => r.enabled).ToArray()).WhenInjectedInto<WorkerView>();

			Container.Bind<Renderer[]>().WithId("BottomRenderers").FromMethod((x) =>
				x.Container.Resolve<WorkerView>().transform.Find("down").GetComponentsInChildren<Renderer>().Where(r => r.enabled).ToArray()).WhenInjectedInto<WorkerView>();

			Container.BindInterfacesAndSelfTo<AdditionalWorkerAnimationController>().AsSingle().NonLazy();
			// The animator event listener is added as a new component on the resolved view's game
			// object.
			Container.BindInterfacesAndSelfTo<WorkerAnimatorEventListener>().FromResolveGetter<WorkerView>(x => x.gameObject.AddComponent<WorkerAnimatorEventListener>()).AsSingle();
        }
	}
}
