/*
 * Registers the analytics services with the Zenject container: a level-progress signal, the global
 * context, four IGameAnalytics implementations, a group behind IGameAnalyticsGroup, the shared
 * user properties and two handlers. The asset's key fields and logging flag reach only the Adjust
 * and Amplitude constructors, through conditional bindings. Every binding is NonLazy, so each
 * object is created when the container is built rather than on first use.
 */
using UnityEngine;
using Zenject;

namespace Game.Systems.AnalyticsSystem
{
    [CreateAssetMenu(
        fileName = "AnalyticsInstaller",
        menuName = "Installers/AnalyticsInstaller")]
    public class AnalyticsInstaller : ScriptableObjectInstaller<AnalyticsInstaller>
    {
        public string AppleId = "";
        public string AmplitudeApiKey;
        public string AdjustSdkKey;
        public bool IsLogging;
        
        public override void InstallBindings()
        {
            Container.DeclareSignal<Signals.AnalyticsLevelProgressSignal>();
            
            Container.BindInterfacesAndSelfTo<AnalyticsGlobalContext>()
                .AsSingle()
                .NonLazy();

            // IGameAnalytics is bound several times, so the container holds a list of
            // implementations that can be injected as a collection.
            Container
                .Bind<IGameAnalytics>()
                .To<UnityAnalyticsSystem>()
                .AsSingle()
                .NonLazy();
            
            Container
                .Bind<IGameAnalytics>()
                .To<FacebookAnalyticsSystem>()
                .AsSingle()
                .NonLazy();
            
            // WhenInjectedInto limits this string and this bool to the Adjust constructor, so they
            // do not clash with the Amplitude key and flag bound the same way below.
            Container.BindInstance(AdjustSdkKey).WhenInjectedInto<AdjustAnalyticsSytem>();
            Container.BindInstance(IsLogging).WhenInjectedInto<AdjustAnalyticsSytem>();
            
            Container
                .Bind<IGameAnalytics>()
                .To<AdjustAnalyticsSytem>()
                .AsSingle()
                .NonLazy();
            
            Container.BindInstance(AmplitudeApiKey).WhenInjectedInto<AmplitudeAnalitycsSystem>();
            Container.BindInstance(IsLogging).WhenInjectedInto<AmplitudeAnalitycsSystem>();
            
            Container
                .Bind<IGameAnalytics>()
                .To<AmplitudeAnalitycsSystem>()
                .AsSingle()
                .NonLazy();
            
            Container
                .Bind<IGameAnalyticsGroup>()
                .To<GameAnalyticsGroup>()
                .AsSingle()
                .NonLazy();
            
            Container.Bind<AnalyticsUserProperties>()
                .AsSingle()
                .NonLazy();

            Container
                .BindInterfacesAndSelfTo<Handlers.ApplicationQuitHandler>()
                .AsSingle()
                .NonLazy();

            Container
                .BindInterfacesAndSelfTo<Handlers.AnalyticsPropertiesHandler>()
                .AsSingle()
                .NonLazy();
        }
    }
}
