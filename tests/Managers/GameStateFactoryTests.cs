/*
 * Builds the GameManager installer in a bare container and checks that GameStateFactory makes a
 * fresh object of the expected state class for every GameState value. Dependencies that come from
 * other installers are bound as null, so only construction is exercised. The factory is resolved
 * after InstallBindings and asked for each enum value in turn.
 */
using System;
using System.Collections.Generic;
using Game.Managers.BoosterManager.Handlers;
using Game.Managers.GameManager;
using Game.Managers.GameManager.States;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.VersionManager;
using Game.Systems.AnalyticsSystem;
using Game.UI.Windows;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Managers
{
    public class GameStateFactoryTests
    {
        /// <summary>
        /// Looked up for every enum value the loop meets, so a GameState added without an entry
        /// here fails with KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<GameState, Type> ExpectedStates = new Dictionary<GameState, Type>
        {
            {GameState.Empty, typeof(EmptyState)},
            {GameState.Splash, typeof(SplashScreenState)},
            {GameState.InitLoading, typeof(InitLoadingState)},
            {GameState.Menu, typeof(MenuState)},
            {GameState.LevelLoading, typeof(LevelLoadingState)},
            {GameState.Map, typeof(MapState)},
            {GameState.BoosterApplying, typeof(BoosterApplyingState)},
            {GameState.PreGameplay, typeof(PreGameplayState)},
            {GameState.Gameplay, typeof(GameplayState)},
            {GameState.GameOver, typeof(GameOverState)},
            {GameState.Victory, typeof(VictoryState)},
            {GameState.Comics, typeof(ComicsState)},
            {GameState.Cabinet, typeof(CabinetState)},
            {GameState.Puzzle, typeof(PuzzleState)},
            {GameState.Title, typeof(TitleState)},
        };

        [Fact]
        public void CreateState_GivesEveryGameStateANewObjectOfItsState()
        {
            // EngineLoop is reset first so the new container does not start with loop state from
            // an earlier test.
            EngineLoop.Reset();
            var container = new DiContainer();

            // What the states and GameManager take from other installers; the states only keep them.
            container.BindInstance<Game.Managers.SceneManager.SceneManager>(null);
            container.BindInstance<ISaveManager>(null);
            container.BindInstance<WindowManager>(null);
            container.BindInstance<IGameAnalyticsGroup>(null);
            container.BindInstance<AnalyticsGlobalContext>(null);
            container.BindInstance<Game.Managers.MusicManager.MusicManager>(null);
            container.BindInstance<BoosterHandler>(null);
            container.BindInstance<IInputManager>(null);
            // Unlike the other dependencies, the game version is a real value, with BuildType set
            // to All.
            container.BindInstance(new VersionManagerInstaller.GameVersion {BuildType = VersionManagerInstaller.GameBuildType.All});

            // The installer is a ScriptableObject, so it is made through CreateInstance, given
            // empty state settings, and injected before InstallBindings so its own injected fields
            // are filled.
            var installer = ScriptableObject.CreateInstance<GameManagerInstaller>();
            installer.GameStatesSettings = new GameManagerInstaller.GameStateSettings();
            container.Inject(installer);
            installer.InstallBindings();

            var factory = container.Resolve<GameStateFactory>();

            foreach (GameState gameState in Enum.GetValues(typeof(GameState)))
            {
                // MenuTutorial is the one value the factory rejects with
                // ArgumentOutOfRangeException.
                if (gameState == GameState.MenuTutorial)
                {
                    // UIStarChest only compares against it; no state object exists for it.
                    Assert.Throws<ArgumentOutOfRangeException>(() => factory.CreateState(gameState));
                    continue;
                }

                var state = factory.CreateState(gameState);
                Assert.IsType(ExpectedStates[gameState], state);
                // A second call for the same value must return a different instance, so states are
                // never cached.
                Assert.NotSame(state, factory.CreateState(gameState));
            }
        }
    }
}
