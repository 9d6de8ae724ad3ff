/*
 * Configures the Zenject container for game flow. It installs the signal bus, declares the shared
 * signals, and binds the GameManager, the state factory, the pause manager and one placeholder
 * factory per game state. GameSettings and the per-state Settings objects come from this asset's
 * serialized fields, so they are edited in the inspector. The GameManager is created eagerly as a
 * component on a new GameObject.
 */
using System;
using UnityEngine;
using Zenject;
using Game.Managers.TutorialRecordManager;
using Game.Managers.GameManager.Handlers;
using Game.Managers.GameManager.Signals;
using Game.Managers.GameManager.States;
using Game.Managers.GoalManager.Signals;
using Game.Managers.LevelSettingsManager.Signals;
using Game.UI.Windows;

namespace Game.Managers.GameManager
{
    [CreateAssetMenu(fileName = "GameManagerInstaller", menuName = "Installers/GameManagerInstaller")]
    public class GameManagerInstaller : ScriptableObjectInstaller<GameManagerInstaller>
    {
        /// <summary>
        /// Groups the settings of the states that take them; each is bound below so the matching
        /// state's constructor can receive it.
        /// </summary>
        [Serializable]
        public class GameStateSettings
        {
            public GameOverState.Settings GameOverState;
            public PreGameplayState.Settings PreGameplayState;
            public VictoryState.Settings VictoryState;
            public LevelLoadingState.Settings LevelLoadingState;
        }

        public GameStateSettings GameStatesSettings;
        public GameManager.GameSettings GameSettings;

        public override void InstallBindings()
        {
            InstallGameManager();
        }

        private void InstallGameManager()
        {
            // The signal bus is installed first because signals must be declared on this container
            // before they can be fired or subscribed to.
            SignalBusInstaller.Install(Container);
            Container.DeclareSignal<GameStateChangedSignal>();
            Container.DeclareSignal<GamePauseChangedSignal>();
            Container.DeclareSignal<ApplicationPauseSignal>();
            Container.DeclareSignal<HighlightGoalsSignal>();
            Container.DeclareSignal<GameDifficultyChangedSignal>();
            Container.DeclareSignal<ChapterUpdatedSignal>();
            Container.DeclareSignal<UpdateAllChaptersSignal>();

            // Only these three consumers receive this GameSettings instance. GameManager builds
            // its own copy for most build types, so the other two see the values exactly as set on
            // the asset.
            Container.BindInstance(GameSettings).WhenInjectedInto<GameManager>();
            Container.BindInstance(GameSettings).WhenInjectedInto<WindowManagerInstaller>();
            Container.BindInstance(GameSettings).WhenInjectedInto<TutorialRecordManagerInstaller>();

            // NonLazy makes the container create the GameManager during installation rather than
            // on first request, so its Start and Update run even if nothing injects it.
            Container.Bind<GameManager>()
                .FromNewComponentOnNewGameObject()
                .WithGameObjectName(nameof(GameManager))
                .AsSingle().NonLazy();
            Container.Bind<GameStateFactory>().AsSingle();
            Container.Bind<GamePauseManager>().AsSingle();

            // Each state factory is visible only to GameStateFactory, which turns a GameState
            // value into a new entity.
            Container.BindFactory<EmptyState, EmptyState.Factory>().WhenInjectedInto<GameStateFactory>();
            Container.BindFactory<SplashScreenState, SplashScreenState.Factory>().WhenInjectedInto<GameStateFactory>();
            Container.BindFactory<MenuState, MenuState.Factory>().WhenInjectedInto<GameStateFactory>();
            Container.BindFactory<LevelLoadingState, LevelLoadingState.Factory>().WhenInjectedInto<GameStateFactory>();
            Container.BindFactory<MapState, MapState.Factory>().WhenInjectedInto<GameStateFactory>();
            Container.BindFactory<PuzzleState, PuzzleState.Factory>().WhenInjectedInto<GameStateFactory>();
            Container.BindFactory<InitLoadingState, InitLoadingState.Factory>().WhenInjectedInto<GameStateFactory>();
            Container.BindFactory<CabinetState, CabinetState.Factory>().WhenInjectedInto<GameStateFactory>();
            Container.BindFactory<BoosterApplyingState, BoosterApplyingState.Factory>()
                .WhenInjectedInto<GameStateFactory>();
            Container.BindFactory<TitleState, TitleState.Factory>().WhenInjectedInto<GameStateFactory>();
            Container.BindFactory<PreGameplayState, PreGameplayState.Factory>().WhenInjectedInto<GameStateFactory>();
            Container.BindFactory<GameplayState, GameplayState.Factory>().WhenInjectedInto<GameStateFactory>();
            Container.BindFactory<GameOverState, GameOverState.Factory>().WhenInjectedInto<GameStateFactory>();
            Container.BindFactory<VictoryState, VictoryState.Factory>().WhenInjectedInto<GameStateFactory>();
            Container.BindFactory<ComicsState, ComicsState.Factory>().WhenInjectedInto<GameStateFactory>();

            // Bound without conditions, so any class in the container can inject these settings
            // types, not just their own states.
            Container.BindInstance(GameStatesSettings.GameOverState);
            Container.BindInstance(GameStatesSettings.VictoryState);
            Container.BindInstance(GameStatesSettings.PreGameplayState);
            Container.BindInstance(GameStatesSettings.LevelLoadingState);
            // Created eagerly and bound to its interfaces as well as its own type.
            Container.BindInterfacesAndSelfTo<DevModeRestartHandler>().AsSingle().NonLazy();
        }
    }
}
