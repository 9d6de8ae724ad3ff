/*
 * Binds a droppable object, with AI task factories inherited from the custom pipeline base.
 */
using Game.Entities.Interactable.Handlers;
using Zenject;

namespace Game.Entities.Interactable.Installers
{
    public class DroppableInstaller : CustomPipelineInstaller
    {
        protected override void BindController()
        {
            // FromMethod returns whatever GetComponent finds, so a missing
            // DroppableStateController resolves as null; no new component is created.
            Container.BindInterfacesAndSelfTo<DroppableStateController>()
                .FromMethod(x => this.gameObject.GetComponent<DroppableStateController>()).AsSingle();
        }

        protected override void BindInputHandler()
        {
            Container.BindInterfacesAndSelfTo<DroppableInputHandler>().FromNewComponentOn(this.gameObject).AsSingle().NonLazy();
        }

        protected override void BindOutlineHandler()
        {
            Container.BindInterfacesAndSelfTo<DroppableProducingOutlineHandler>().AsSingle().NonLazy();
        }
    }
}
