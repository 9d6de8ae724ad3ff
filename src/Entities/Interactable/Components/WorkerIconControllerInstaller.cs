/*
 * Declares the four worker signals that WorkerIconController subscribes to. It hands the
 * controller every WorkerIcon below this object, including inactive ones, and binds the controller
 * found in the children as a single instance.
 */
using UnityEngine;
using Zenject;
using Game.Entities.Interactable.Components.Signals;

namespace Game.Entities.Interactable.Components
{
    public class WorkerIconControllerInstaller : MonoInstaller<WorkerIconControllerInstaller>
    {
        public override void InstallBindings()
        {
            // Zenject's SignalBus needs a signal declared before it can be subscribed to or fired.
            Container.DeclareSignal<WorkerCreatedSignal>();
            Container.DeclareSignal<WorkerRemovedSignal>();
            Container.DeclareSignal<WorkerExitSignal>();
            Container.DeclareSignal<WorkerEnterSignal>();            

            Container.BindInstance(ResolveWorkerIcons()).WhenInjectedInto<WorkerIconController>();
            Container.BindInterfacesAndSelfTo<WorkerIconController>().FromMethod(x => gameObject.GetComponentInChildren<WorkerIconController>()).AsSingle();
        }

        private WorkerIcon[] ResolveWorkerIcons()
        {
            return gameObject.GetComponentsInChildren<WorkerIcon>(true);
        }
    }
}
