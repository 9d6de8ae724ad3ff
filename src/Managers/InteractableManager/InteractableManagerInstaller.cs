/*
 * Declares the interactable signals and binds InteractableManager as one instance, bound to its
 * interfaces so Zenject calls its Initialize and Dispose.
 */
using Game.Entities.Interactable.Signals;
using Game.Entities.Worker.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.InteractableManager
{
    [CreateAssetMenu(fileName = "InteractableManagerInstaller", menuName = "Installers/InteractableManagerInstaller")]
    public class InteractableManagerInstaller : ScriptableObjectInstaller<InteractableManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<Signals.InteractableDestroyedSignal>();
            Container.DeclareSignal<Signals.InteractableCreatedSignal>();
            Container.DeclareSignal<FrozenStateChangedSignal>();
            Container.DeclareSignal<DroppableTargetCreatedSignal>();
            
            // NonLazy creates the manager even if nothing injects it, so its subscriptions exist
            // from the start.
            Container.BindInterfacesAndSelfTo<InteractableManager>().AsSingle().NonLazy();
        }
    }
}
