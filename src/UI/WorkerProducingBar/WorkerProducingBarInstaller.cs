/*
 * Registers the worker producing bar system: one manager created eagerly, a pool of bar instances
 * built from a prefab, and the three worker bar signals.
 */
using Game.UI.GameCanvas;
using Game.UI.WorkerProducingBar.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.WorkerProducingBar
{
    [CreateAssetMenu(fileName = "WorkerProducingBarInstaller", menuName = "Installers/WorkerProducingBarInstaller")]
    public class WorkerProducingBarInstaller : ScriptableObjectInstaller<WorkerProducingBarInstaller>
    {
        public GameObject ProducingBarPrefab;

        public override void InstallBindings()
        {
            this.Container.BindInterfacesAndSelfTo<WorkerProducingBarManager>().AsSingle().NonLazy();
            
            // Two bars are created up front. Each is parented under the "WorkerProducingBar" child
            // of the game canvas, so UIGameCanvas must be resolvable when the pool fills.
            this.Container.BindMemoryPool<WorkerProducingBar, WorkerProducingBar.SecondPool>()
                .WithInitialSize(2)
                .FromComponentInNewPrefab((UnityEngine.Object) this.ProducingBarPrefab)
                .WithGameObjectName("WorkerProducingBar")
                .UnderTransform(x => { return x.Container.Resolve<UIGameCanvas>().transform.Find("WorkerProducingBar"); } ).NonLazy();
            
            // By default, Zenject requires a signal to be declared before it is fired or
            // subscribed to.
            this.Container.DeclareSignal<WorkerProducingStartSignal>();
            this.Container.DeclareSignal<WorkerProducingStopSignal>();
            this.Container.DeclareSignal<WorkerProducingSpeedChangedSignal>();
        }
    }
}
