/*
 * Registers the bar pools, their manager and the producing and several-worker signals in the
 * container. Both pools build bars from prefabs set on this asset. They parent them under the
 * "DroppableBar" child of the game canvas, so that child must exist when the pools are created.
 */
using Game.UI.DroppableBar.Signals;
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.DroppableBar
{
    [CreateAssetMenu(fileName = "DroppableBarInstaller", menuName = "Installers/DroppableBarInstaller")]
    public class DroppableBarInstaller : ScriptableObjectInstaller<DroppableBarInstaller>
    {
        public GameObject DroppableBarPrefab;
        public GameObject SeveralWorkerBarPrefab;

        public override void InstallBindings()
        {
            // NonLazy makes the five bars get built up front; the pool grows beyond them on
            // demand, and the several-worker pool below starts with three.
            Container.BindMemoryPool<DroppableBar, DroppableBar.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(DroppableBarPrefab)
                .WithGameObjectName("DroppableBar")
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("DroppableBar"))
                .NonLazy();

            Container.BindMemoryPool<SeveralWorkerBar, SeveralWorkerBar.Pool>()
                .WithInitialSize(3)
                .FromComponentInNewPrefab(SeveralWorkerBarPrefab)
                .WithGameObjectName("SeveralWorkerBar")
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("DroppableBar"))
                .NonLazy();

            // Bound under its interfaces too, so the container calls Initialize or Dispose on the
            // manager if it implements them.
            Container.BindInterfacesAndSelfTo<DroppableBarManager>().AsSingle().NonLazy();


            Container.DeclareSignal<DroppableProducingChangedSignal>();
            Container.DeclareSignal<DroppableProducingStartSignal>();
            Container.DeclareSignal<DroppableProducingStopSignal>();
            
            Container.DeclareSignal<SeveralWorkerInteractStartSignal>();
            Container.DeclareSignal<SeveralWorkerInteractStopSignal>();
            Container.DeclareSignal<SeveralWorkerInteractChangedSignal>();
        }
    }
}
