/*
 * Installer asset that declares NetworkTimeReloadedSignal, passes the NTP host and port to
 * NetworkTimeManager only, and creates that manager eagerly as a single instance bound to its
 * interfaces.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.NetworkTimeManager
{
    [CreateAssetMenu(fileName = "NetworkTimeManagerInstaller", menuName = "Installers/NetworkTimeManagerInstaller")]
    public class NetworkTimeManagerInstaller : ScriptableObjectInstaller<NetworkTimeManagerInstaller>
    {
        public string NtpServer = "pool.ntp.org";
        /// <summary>
        /// 123 is the standard NTP port.
        /// </summary>
        public int NtpPort = 123;

        public override void InstallBindings()
        {
            Container.DeclareSignal<NetworkTimeReloadedSignal>();
            
            Container.BindInstance(NtpServer).WhenInjectedInto<NetworkTimeManager>();
            Container.BindInstance(NtpPort).WhenInjectedInto<NetworkTimeManager>();
            Container.BindInterfacesAndSelfTo<NetworkTimeManager>().AsSingle().NonLazy();
        }
    }
}
