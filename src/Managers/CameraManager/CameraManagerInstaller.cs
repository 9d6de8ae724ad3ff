/*
 * Registers the camera bindings in the Zenject container. It declares the shake signal, binds both
 * camera wrappers and the scaler as singletons, and builds a CameraView from a separate prefab for
 * each wrapper. CameraManager is non-lazy, so it is created at install time and starts ticking.
 */
using Game.Managers.CameraManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.CameraManager
{
    [CreateAssetMenu(fileName = "CameraManagerInstaller", menuName = "Installers/CameraManagerInstaller")]
    public class CameraManagerInstaller : ScriptableObjectInstaller<CameraManagerInstaller>
    {
        public GameObject InterfaceCameraPrefab;
        public GameObject MainCameraPrefab;

        public override void InstallBindings()
        {
            Container.DeclareSignal<CameraShakedSignal>();
            
            Container.BindInterfacesAndSelfTo<MainCamera>()
                .AsSingle();
            Container.BindInterfacesAndSelfTo<InterfaceCamera>()
                .AsSingle();
            Container.BindInterfacesAndSelfTo<CameraScaler>()
                .AsSingle();

            // The WhenInjectedInto conditions decide which prefab's CameraView each wrapper
            // receives, so the two CameraView bindings do not clash.
            Container.BindInterfacesAndSelfTo<CameraView>()
                .FromComponentInNewPrefab(MainCameraPrefab).WhenInjectedInto<MainCamera>();
            Container.BindInterfacesAndSelfTo<CameraView>()
                .FromComponentInNewPrefab(InterfaceCameraPrefab).WhenInjectedInto<InterfaceCamera>();

            Container.BindInterfacesAndSelfTo<CameraManager>()
                .AsSingle()
                .NonLazy();
        }
    }
}
