/*
 * Installs the standard interactable bindings but handles input with a SelectInputHandler added as
 * a new component on the game object.
 */
using Game.Entities.Interactable.Handlers;
using Zenject;

namespace Game.Entities.Interactable.Installers
{
    public class SelectInstaller : InteractableInstaller
    {
        protected override void BindInputHandler()
        {
            Container.BindInterfacesAndSelfTo<SelectInputHandler>().FromNewComponentOn(gameObject).AsSingle().NonLazy();
        }
    }
}
