/*
 * Holds inspector-set values for a worker: arrival epsilon, speed, go-home timeout and audio
 * settings. It also has a helper that binds Zenject factories for move, timeout, wait, function
 * and interact AI tasks.
 */
using Game.Entities.Settings;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.AISystem.Tasks;
using Game.Managers.TaskManager;
using Zenject;
using UnityEngine;
using Game.Entities.Interactable.Interfaces;

namespace Game.Entities.Worker.Dinosaur
{
	public class DinosaurInstaller : MonoInstaller
	{
		public float Epsilon = 0.2f;
		public float Speed = 1.0f;
		public float GoHomeTimeout = 2.0f;

		public WorkerAudioSettings WorkerAudioSettings;

		public override void InstallBindings()
		{
			throw new System.NotImplementedException("DinosaurInstaller: this all comment");
		}

		private void SetupTaskFactories()
		{
			// Each BindFactory lists the Create arguments in order before the product type; for
			// example, AIInteractTask.Factory.Create takes two floats, a target, a facade and a
			// Task.
			Container.BindFactory<GameObject, float, bool, AIMoveToObjectTask, AIMoveToObjectTask.Factory>();
			Container.BindFactory<Vector3, float, bool, AIMoveToPositionTask, AIMoveToPositionTask.Factory>();
			Container.BindFactory<float, AITimeoutTask, AITimeoutTask.Factory>();
			Container.BindFactory<Task, AIWaitForOtherWorkers, AIWaitForOtherWorkers.Factory>();
			Container.BindFactory<System.Action<IAIFacade>, AIFunctionTask, AIFunctionTask.Factory>();

			Container.BindFactory<float, IInteractableTarget, AIFastInteractTask, AIFastInteractTask.Factory>();
			Container.BindFactory<float, float, IInteractableTarget, IAIFacade, Task, AIInteractTask, AIInteractTask.Factory>();
			Container.BindFactory<float, float, IInteractableTarget, IAIFacade, Task, AISecondaryInteractTask, AISecondaryInteractTask.Factory>();
		}
	}
}
