/*
 * Changes two bindings of the CustomPipelineInstaller setup: the outline handler becomes
 * SeveralWorkerOutlineHandler, and the state controller is taken from a
 * SeveralWorkerStateController component.
 */
using Game.Entities.Interactable.Handlers;
using Game.Entities.Interactable.Interfaces;
using Zenject;

namespace Game.Entities.Interactable.Installers
{
    public class SeveralWorkerInstaller : CustomPipelineInstaller
    {
        protected override void BindOutlineHandler()
        {
            Container.BindInterfacesAndSelfTo<SeveralWorkerOutlineHandler>().AsSingle().NonLazy();
        }

        /// <summary>
        /// The controller must already be a component on this game object; the factory does not
        /// create one.
        /// </summary>
        protected override void BindController()
        {
            Container.BindInterfacesAndSelfTo<SeveralWorkerStateController>().FromMethod(x => 
                gameObject.GetComponent<SeveralWorkerStateController>()).AsSingle();
        }
    }
}
