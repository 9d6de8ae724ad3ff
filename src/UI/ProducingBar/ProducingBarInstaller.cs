/*
 * Registers the producing bar system. The manager is a single instance bound to its interfaces, so
 * the container calls its Initialize, Tick and Dispose. The bar pool starts with five prefab
 * instances parented under the game canvas's "ProducingBar" child. The three producing signals are
 * also declared here.
 */
using Game.UI.GameCanvas;
using Game.UI.ProducingBar.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.ProducingBar
{
    [CreateAssetMenu(fileName = "ProducingBarInstaller", menuName = "Installers/ProducingBarInstaller")]
    public class ProducingBarInstaller : ScriptableObjectInstaller<ProducingBarInstaller>
    {
        public GameObject ProducingBarPrefab;
        
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ProducingBarManager>().AsSingle().NonLazy();
            Container.BindMemoryPool<ProducingBar, ProducingBar.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(ProducingBarPrefab)
                .WithGameObjectName("ProducingBar")
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("ProducingBar"))
                .NonLazy();
            Container.DeclareSignal<ProducingStartSignal>();
            Container.DeclareSignal<ProducingStopSignal>();
            Container.DeclareSignal<ProducingSpeedChangedSignal>();
        }
    }
}
