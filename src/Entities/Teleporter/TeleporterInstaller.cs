/*
 * Binds the parts of one teleporter object. Every IState among its children, inactive ones
 * included, is bound, along with the TeleporterMapEntity component on the object. Its child
 * renderers are bound only for injection into MaterialAnimator, which is then bound as a single
 * instance.
 */
using Game.Entities.Interactable;
using Game.Entities.Interactable.Interfaces;
using Zenject;

namespace Game.Entities.Teleporter
{
    public class TeleporterInstaller : MonoInstaller<TeleporterInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInstance(ResolveStates());
            Container.BindInterfacesAndSelfTo<TeleporterMapEntity>().FromMethod(x => gameObject.GetComponent<TeleporterMapEntity>()).AsSingle();
            Container.BindInstance(ResolveRenderers()).WhenInjectedInto<MaterialAnimator>();
            Container.BindInterfacesAndSelfTo<MaterialAnimator>().AsSingle();
        }

        protected UnityEngine.Renderer[] ResolveRenderers()
        {
            return GetComponentsInChildren<UnityEngine.Renderer>(true);
        }

        protected IState[] ResolveStates()
        {
            return gameObject.GetComponentsInChildren<IState>(true);
        }
    }
}
