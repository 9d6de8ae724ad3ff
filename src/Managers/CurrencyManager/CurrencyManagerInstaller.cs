/*
 * Binds the inspector-edited currency settings only for CurrencyManager and registers that manager
 * as a single instance built at container startup.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.CurrencyManager
{
    [CreateAssetMenu(fileName = "CurrencyManagerInstaller", menuName = "Installers/CurrencyManagerInstaller")]
    public class CurrencyManagerInstaller : ScriptableObjectInstaller<CurrencyManagerInstaller>
    {
        public CurrencyManager.Settings Settings;

        public override void InstallBindings()
        {
            Container.BindInstance(Settings)
                .WhenInjectedInto<CurrencyManager>();
            
            Container.BindInterfacesAndSelfTo<CurrencyManager>()
                .AsSingle()
                .NonLazy();
        }
    }   
}
