/*
 * A Zenject ScriptableObject installer, created from the asset menu, that wires the pack
 * subsystem. It declares the pack, network, space and remote-settings signals. It binds the
 * network, remote-settings, update, bundle, free-space and loader services and PackManager as
 * non-lazy singletons. The server URL and pack counts go only to the classes that need them
 * through WhenInjectedInto. IPackCollector is bound here to LevelPacksCollector, so PackManager
 * talks to that class.
 */
namespace Game.Managers.PackManager
{
    using Handlers;
    using FreeSpaceManager;
    using Interfaces;
    using LevelSettingsManager;
    using NetworkManager;
    using RemoteSettingsManager;
    using Signals;
    using UI.Interfaces;
    using UnityEngine;
    using Zenject;
    using Collectors;

    [CreateAssetMenu(fileName = "PackManagerInstaller", menuName = "Installers/PackManagerInstaller")]
    public class PackManagerInstaller : ScriptableObjectInstaller<PackManagerInstaller>
    {
        /// <summary>
        /// One base address shared by the network, remote-settings, update, online loader and
        /// verificator bindings below.
        /// </summary>
        public string UrlPackServer = "http://bundles.example/levelpacks/";
        [Space]
        [Header("No change this")]
        [Header("This variables changed from build script: AssetBundleBuilder")]
        public int CountPack = 4;
        public int LengthPack = 30;

        public override void InstallBindings()
        {
            #region Signals

            // In Zenject a signal must be declared before it can be subscribed or fired;
            // ScreenUnsleepHandler subscribes to the two level-pack signals declared here.
            Container.DeclareSignal<SpaceErrorSignal>();
            Container.DeclareSignal<NetworkErrorSignal>();
            Container.DeclareSignal<NetworkForceCheckSignal>();
            Container.DeclareSignal<LoadedLevelPackSignal>();
            Container.DeclareSignal<StartedLoadingLevelPackSignal>();
            Container.DeclareSignal<RemoteSettingsLoadedSignal>();

            #endregion

            #region NetworkManager

            // Binding the raw string with WhenInjectedInto hands the URL to one class at a time
            // instead of exposing a string binding to every class.
            Container.BindInstance(UrlPackServer).WhenInjectedInto<NetworkManager>();
            Container.BindInterfacesAndSelfTo<NetworkManager>().AsSingle().NonLazy();

            #endregion

            #region RemoteSettingsManager

            Container.BindInstance(UrlPackServer).WhenInjectedInto<RemoteSettingsManager>();
            Container.BindInterfacesAndSelfTo<RemoteSettingsManager>().AsSingle().NonLazy();

            #endregion

            #region UpdateManager

            Container.BindInstance(UrlPackServer).WhenInjectedInto<UpdateManager.UpdateManager>();
            Container.BindInterfacesAndSelfTo<UpdateManager.UpdateManager>().AsSingle().NonLazy();

            #endregion

            Container.BindInterfacesAndSelfTo<ScreenUnsleepHandler>().AsSingle().NonLazy();

            #region BundleProvider

            Container.BindInterfacesAndSelfTo<CommonBundleProvider>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<UIIconLocatorBundle>().AsSingle().NonLazy();


            #endregion

            #region FreeSpaceManager

            Container.BindInterfacesAndSelfTo<FreeSpaceManager>().AsSingle().NonLazy();

            #endregion

            #region PackLoader

            Container.BindInstance(UrlPackServer).WhenInjectedInto<PackLoaderOnlineService>();
            Container.BindInterfacesAndSelfTo<PackLoaderOnlineService>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<PackLoaderOfflineService>().AsSingle().NonLazy();
            // This true reaches only PackLoaderOfflineService; its place after that class's
            // binding does not matter because Zenject resolves after all bindings are installed.
            Container.BindInstance(true).WhenInjectedInto<PackLoaderOfflineService>();

            #endregion

            #region LevelPack


            // The factory's parameters are a pack number, a string and a bool, matching the
            // Create(i, version, true) call made by pack collectors.
            Container.BindFactory<int, string, bool, LevelPack, LevelPack.Factory>();

            #endregion

            #region PackManager

            Container.BindInterfacesAndSelfTo<PackManager>()
                .AsSingle()
                .NonLazy();


            // Binding IInitializable as well makes Zenject call the collector's Initialize at
            // startup, which builds its pack list.
            Container.Bind<IPackCollector, IInitializable>().To<LevelPacksCollector>().AsSingle().NonLazy();

            // These ids match Inject attributes such as the CountPack parameter on a collector's
            // constructor, and the condition limits them to IPackCollector types.
            Container.BindInstance(CountPack).WithId("CountPack").WhenInjectedInto<IPackCollector>();
            Container.BindInstance(LengthPack).WithId("LengthPack").WhenInjectedInto<IPackCollector>();

            Container.BindInterfacesAndSelfTo<LevelPackVerificator>().AsSingle().NonLazy();

            // The verificator gets its own CountPack binding because the one above is limited to
            // IPackCollector types.
            Container.BindInstance(CountPack).WithId("CountPack").WhenInjectedInto<LevelPackVerificator>();
            Container.BindInstance(UrlPackServer).WhenInjectedInto<LevelPackVerificator>();

            #endregion
        }
    }
}
