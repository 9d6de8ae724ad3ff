/*
 * Adds a TraderHammerHandler single instance on top of the base interactable bindings; without
 * NonLazy, it is built only when first resolved.
 */
using Game.Entities.Interactable.Handlers;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Installers
{
    public class FishingTraderInstaller : InteractableInstaller
    {
        public override void InstallBindings()
        {
            base.InstallBindings();
            Container.BindInterfacesAndSelfTo<TraderHammerHandler>().AsSingle();
        }
    }
}
