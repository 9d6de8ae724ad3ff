/*
 * Extends the interactable installer by registering Zenject factories for the AI task classes
 * after the base bindings. Objects resolved in this context can then create move, timeout,
 * interact, wait, teleport and drag-and-drop tasks with arguments supplied at runtime. Subclasses
 * override single bind hooks and inherit this factory setup through InstallBindings.
 */
using Game.Systems.AISystem.Tasks;
using Zenject;

namespace Game.Entities.Interactable.Installers
{
    public class CustomPipelineInstaller : InteractableInstaller
    {
        public override void InstallBindings()
        {
            // The factories are added after the base bindings, so a subclass that overrides this
            // method must call base to keep both.
            base.InstallBindings();
            
            SetupTaskFactories();
        }

        /// <summary>
        /// Each BindFactory lists the runtime argument types, then the product type, then its
        /// Factory. Zenject constrains that Factory to a placeholder factory over the same
        /// arguments, so its Create takes these values in this order and the container injects the
        /// remaining dependencies.
        /// </summary>
        protected void SetupTaskFactories()
        {
            Container.BindFactory<UnityEngine.GameObject, float, bool, AIMoveToObjectTask, AIMoveToObjectTask.Factory>();
            Container.BindFactory<UnityEngine.Vector3, float, bool, AIMoveToPositionTask, AIMoveToPositionTask.Factory>();
            Container.BindFactory<UnityEngine.Vector3, float, System.Action<Game.Systems.AISystem.Interfaces.IAIFacade>, AIMoveToPositionWithCancelCallbackTask, AIMoveToPositionWithCancelCallbackTask.Factory>();
            Container.BindFactory<float, AITimeoutTask, AITimeoutTask.Factory>();
            Container.BindFactory<float, float, Game.Entities.Interactable.Interfaces.IInteractableTarget, Game.Systems.AISystem.Interfaces.IAIFacade, Game.Managers.TaskManager.Task, AIInteractTask, AIInteractTask.Factory>();
            Container.BindFactory<float, float, Game.Entities.Interactable.Interfaces.IInteractableTarget, Game.Systems.AISystem.Interfaces.IAIFacade, Game.Managers.TaskManager.Task, AISecondaryInteractTask, AISecondaryInteractTask.Factory>();
            // Each progress task takes a CheckProgress delegate type nested in its own class, so
            // the two are not interchangeable; the primary variant also takes one more Action than
            // the other.
            Container.BindFactory<float, Game.Entities.Interactable.Interfaces.IInteractableTarget, System.Action<Game.Systems.AISystem.Interfaces.IAIFacade>, AIInteractProgressOtherTask.CheckProgress, AIInteractProgressOtherTask, AIInteractProgressOtherTask.Factory>();
            Container.BindFactory<float, Game.Entities.Interactable.Interfaces.IInteractableTarget, System.Action<Game.Systems.AISystem.Interfaces.IAIFacade>, System.Action<Game.Systems.AISystem.Interfaces.IAIFacade>, AIInteractProgressPrimaryTask.CheckProgress, AIInteractProgressPrimaryTask, AIInteractProgressPrimaryTask.Factory>();
            Container.BindFactory<Game.Managers.TaskManager.Task, AIWaitForOtherWorkers, AIWaitForOtherWorkers.Factory>();
            Container.BindFactory<System.Action<Game.Systems.AISystem.Interfaces.IAIFacade>, AIFunctionTask, AIFunctionTask.Factory>();
            Container.BindFactory<Game.Entities.Interactable.Interfaces.IProducingProvider, AIWaitWhileBusyTask, AIWaitWhileBusyTask.Factory>();
            Container.BindFactory<System.Action<Game.Systems.AISystem.Interfaces.IAIFacade>, AIWaitAndFunction, AIWaitAndFunction.Factory>();
            Container.BindFactory<Game.Entities.Interactable.Interfaces.IProducingProvider, Game.Entities.Interactable.Interfaces.IInteractableTarget, AIPressingButtonTask, AIPressingButtonTask.Factory>();
            Container.BindFactory<UnityEngine.Vector2, AITeleportToPositionTask, AITeleportToPositionTask.Factory>();
            Container.BindFactory<Game.Systems.AISystem.Interfaces.IAIFacade, UnityEngine.Vector3, float, float, float, AIDragAndDropTask, AIDragAndDropTask.Factory>();
            Container.BindFactory<Game.Entities.Interactable.Interfaces.IStateController, AIWaitAviabilityTask, AIWaitAviabilityTask.Factory>();
        }
    }
}
