/*
 * A timed interaction whose Stop first lets the base finish or cancel the main target. It then
 * reports the hunger provider finished with 1 when that provider is an interactable target, and
 * otherwise skips the extra step. Its Factory hides the base one.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker.Interfaces;
using Game.Managers.TaskManager;
using Game.Systems.AISystem.Interfaces;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
    public class AIInteractHungryTask : AIInteractTask
    {
        private readonly IHungryProvider _hungryProvider;

        public AIInteractHungryTask(IHungryProvider hungryProvider, float timeout, float interactionType, IInteractableTarget target, IAIFacade facade, Task task) 
            : base(timeout, interactionType, target, facade, task)
        {
            _hungryProvider = hungryProvider;
        }

        public override void Stop(IAIFacade aiFacade)
        {
            base.Stop(aiFacade);
            (_hungryProvider as IInteractableTarget)?.OnInteractionFinished(1);
        }

        public new class Factory : PlaceholderFactory<IHungryProvider, float, float, IInteractableTarget, IAIFacade, Task, AIInteractHungryTask>
        {
        }
    }
}
