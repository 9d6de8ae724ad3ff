using UnityEngine;
using Zenject;

namespace Game.Managers.NetworkTimeManager
{
    [CreateAssetMenu(fileName = "NetworkTimeManagerInstaller", menuName = "Installers/NetworkTimeManagerInstaller")]
    public class NetworkTimeManagerInstaller : ScriptableObjectInstaller<NetworkTimeManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<NetworkTimeReloadedSignal>();
            
            // NonLazy so the time is fetched at startup rather than on first use.
            Container.BindInterfacesAndSelfTo<NetworkTimeManager>().AsSingle().NonLazy();
        }
    }
}
