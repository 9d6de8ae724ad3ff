/*
 * Configures the container for a building: it keeps the base interactable bindings, swaps in a
 * building outline handler and adds a path-availability handler, both built eagerly as single
 * instances.
 */
using Game.Entities.Interactable.Handlers;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Installers
{
    public class BuildingInstaller : InteractableInstaller
    {
        protected override void BindOutlineHandler()
        {
            Container.BindInterfacesAndSelfTo<BuildingOutlineHandler>().AsSingle().NonLazy();
        }

        public override void InstallBindings()
        {
            base.InstallBindings();

            Container.BindInterfacesAndSelfTo<BuildingPathAviabilityHandler>().AsSingle().NonLazy();
        }
    }
}
