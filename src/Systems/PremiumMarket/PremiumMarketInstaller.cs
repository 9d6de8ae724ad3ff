/*
 * Declares the market-updated signal and binds the store wrapper and the market as eager
 * singletons. InAppManager is created as a component on a new GameObject named "InAppManager", and
 * the product array is injected only into PremiumMarket.
 */
using Game.Managers.RemoteSettingsManager;
using UnityEngine;
using Zenject;

namespace Game.Systems.PremiumMarket
{
    [CreateAssetMenu(fileName = "PremiumMarketInstaller", menuName = "Installers/PremiumMarketInstaller")]
    public class PremiumMarketInstaller : ScriptableObjectInstaller<PremiumMarketInstaller>
    {
        public PremiumProduct[] Products;

        public override void InstallBindings()
        {
            Container.DeclareSignal<PremiumMarketUpdatedSignal>();
            Container.BindInterfacesAndSelfTo<InAppManager>().FromNewComponentOnNewGameObject().WithGameObjectName("InAppManager").AsSingle().NonLazy();
            Container.BindInstance(Products).WhenInjectedInto<PremiumMarket>();
            Container.BindInterfacesAndSelfTo<PremiumMarket>().AsSingle().NonLazy();
        }
    }
}
