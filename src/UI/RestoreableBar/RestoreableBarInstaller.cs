/*
 * Scriptable-object installer that binds the restoreable bar manager as a singleton, a pool of
 * bars made from the assigned prefab, and the three restoreable signals. Zenject requires signals
 * to be declared in a container before anything fires them or subscribes to them.
 */
using Game.Managers.GameManager;
using Game.UI.GameCanvas;
using Game.UI.Interfaces;
using Game.UI.RestoreableBar.Signals;
using Game.UI.RoundBar;
using Game.UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.RestoreableBar
{
    [CreateAssetMenu(fileName = "RestoreableBarInstaller", menuName = "Installers/RestoreableBarInstaller")]
    public class RestoreableBarInstaller : ScriptableObjectInstaller<RestoreableBarInstaller>
    {
        public GameObject RestoreableBarPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<RestoreableBarManager>().AsSingle().NonLazy();
            
            // Five bars are created up front, each named RestoreableBar and parented under the
            // child of the same name that Transform.Find locates on the game canvas.
            Container.BindMemoryPool<RestoreableBar, RestoreableBar.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(RestoreableBarPrefab)
                .WithGameObjectName("RestoreableBar")
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("RestoreableBar")).NonLazy();
            Container.DeclareSignal<RestoreableStartRestoreSignal>();
            Container.DeclareSignal<RestoreableStopRestoreSignal>();
            Container.DeclareSignal<RestoreableSpeedChangedSignal>();
        }
    }
}
