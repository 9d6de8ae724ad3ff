/*
 * Hidden droppable variant: it keeps the droppable controller binding and task factories, adds a
 * custom input handler component, and eagerly binds the droppable outline handler together with a
 * need-water hint handler.
 */
using Game.Entities.Interactable.Handlers;
using Zenject;

namespace Game.Entities.Interactable.Installers
{
    public class DroppableHiddenInstaller : DroppableInstaller
    {
        protected override void BindInputHandler()
        {
            Container.BindInterfacesAndSelfTo<DroppableCustomInputHandler>().FromNewComponentOn(this.gameObject).AsSingle().NonLazy();
        }

        protected override void BindOutlineHandler()
        {
            Container.BindInterfacesAndSelfTo<DroppableOutlineHandler>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<NeedWaterHintHandler>().AsSingle().NonLazy();
        }
    }
}
