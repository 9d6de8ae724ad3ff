/*
 * Installs an enemy mover: the controller is the EnemyMovingController already on this GameObject,
 * and a ScaryHandler is added as a single instance.
 */
using Zenject;

namespace Game.Entities.Interactable.Installers
{
    public class EnemyMovingInstaller : InteractableInstaller
    {
        public override void InstallBindings()
        {
            base.InstallBindings();
            // Bound without NonLazy, so Zenject builds it only when something resolves it.
            Container.BindInterfacesAndSelfTo<Handlers.ScaryHandler>().AsSingle();
        }

        protected override void BindController()
        {
            Container.BindInterfacesAndSelfTo<EnemyMovingController>()
                .FromMethod(x => this.gameObject.GetComponent<EnemyMovingController>()).AsSingle();
        }
    }
}
