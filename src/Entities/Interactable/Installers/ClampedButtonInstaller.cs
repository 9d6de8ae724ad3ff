/*
 * Keeps the custom pipeline bindings and AI task factories, but adds a clamped-button input
 * handler as a new component on this object.
 */
using Game.Entities.Interactable.Handlers;
using Zenject;

namespace Game.Entities.Interactable.Installers
{
    public class ClampedButtonInstaller : CustomPipelineInstaller
    {
        protected override void BindInputHandler()
        {
            Container.BindInterfacesAndSelfTo<ClampedButtonInputHandler>().FromNewComponentOn(this.gameObject).AsSingle().NonLazy();
        }
    }
}
