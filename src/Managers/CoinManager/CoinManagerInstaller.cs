/*
 * Registers CoinManager as one instance created at container startup and binds its two ints by id,
 * so only CoinManager receives them. It also declares CoinsUpdatedSignal so the bus accepts it.
 * Binding the interfaces makes the container call Initialize and Dispose.
 */
using Game.Managers.CoinManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.CoinManager
{
    [CreateAssetMenu(fileName = "CoinManagerInstaller", menuName = "Installers/CoinManagerInstaller")]
    public class CoinManagerInstaller : ScriptableObjectInstaller<CoinManagerInstaller>
    {
        public int StartCoinsValue;
        public int CoinsPerLevel;

        public override void InstallBindings()
        {
            Container.DeclareSignal<CoinsUpdatedSignal>();

            Container.BindInstance(StartCoinsValue).WithId("StartCoinsValue")
                .WhenInjectedInto<CoinManager>();
            
            Container.BindInstance(CoinsPerLevel).WithId("CoinsPerLevel")
                .WhenInjectedInto<CoinManager>();
            
            Container.BindInterfacesAndSelfTo<CoinManager>()
                .AsSingle()
                .NonLazy();
        }   
    }
}
