/*
 * Installs the standard interactable bindings but outlines the object with a
 * WorkerBuildingOutlineHandler.
 */
using Game.Entities.Interactable.Handlers;
using Zenject;

namespace Game.Entities.Interactable.Installers
{
    public class WorkerBuildingInstaller : InteractableInstaller
    {
        protected override void BindOutlineHandler()
        {
            Container.BindInterfacesAndSelfTo<WorkerBuildingOutlineHandler>().AsSingle().NonLazy();
        }
    }
}
