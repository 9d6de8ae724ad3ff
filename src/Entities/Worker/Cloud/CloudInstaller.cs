/*
 * Adapts the worker bindings for a cloud. It binds CloudController with its go-home timeout and a
 * CloudView child whose only renderer group is the enabled renderers under its "down" child. It
 * also binds CloudAnimationController, created eagerly, and CloudInputHandler for input.
 */
using System.Linq;
using Game.Entities.Worker.Handlers;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.AISystem.Tasks;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker.Cloud
{
	public class CloudInstaller : WorkerInstaller
	{
		protected override void BindWorkerController()
		{
			Container.BindInterfacesAndSelfTo<CloudController>().AsSingle();
			Container.BindInstance(GoHomeTimeout).WithId("GoHomeTimeout").WhenInjectedInto<CloudController>();
		}

		protected override void BindWorkerView()
		{
			Container.BindInterfacesAndSelfTo<CloudView>()
				.FromMethod(x => GetComponentInChildren<CloudView>())
				.AsSingle();

			Container.Bind<Renderer[]>().WithId("BottomRenderers").FromMethod((x) =>
				x.Container.Resolve<CloudView>().transform.Find("down").GetComponentsInChildren<Renderer>().Where(r => r.enabled).ToArray()).WhenInjectedInto<CloudView>();

			Container.BindInterfacesAndSelfTo<CloudAnimationController>().AsSingle().NonLazy();
		}

		protected override void SetupTaskFactories()
		{
			// The base factories are bound first. The drag-and-drop factory's Create takes a
			// facade, a target position and three floats, matching the speed, multiplier and
			// epsilon that CloudController passes.
			base.SetupTaskFactories();

			// The base installer already binds the teleport factory; the slide factory is added here.
			Container.BindFactory<IAIFacade, Vector3, float, float, float, AIDragAndDropTask, AIDragAndDropTask.Factory>();
		}

		protected override void BindInputHandler()
		{
			Container.BindInterfacesAndSelfTo<CloudInputHandler>().AsSingle().NonLazy();
		}
	}
}
