/*
 * Tests the first launch of a GameHost: the state machine runs from InitLoading through Splash to
 * the menu, which asks for a profile. A profile made in CreateProfileWindow is saved and found
 * again after a restart.
 */
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Game.UI.Windows.DifficultySwitchWindow;
using Game.UI.Windows.ProfileWindow;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstLaunch_RunsFromSplashToTheMenuAndAsksForAProfile()
        {
            using var game = new GameHost();
            var changes = game.Signals<GameStateChangedSignal>();

            Assert.True(game.RunUntil(() => game.State == GameState.Menu && game.IsShown<CreateProfileWindow>()));

            Assert.Contains(changes, c => c.OldGameState == GameState.InitLoading && c.NewGameState == GameState.Splash);
            // The last recorded change leaves Splash, so the menu is entered straight from the
            // splash.
            Assert.Equal(GameState.Splash, changes[changes.Count - 1].OldGameState);
            Assert.True(SceneManager.GetSceneByName("menu").isLoaded);
            Assert.False(SceneManager.GetSceneByName("splash").isLoaded);
        }

        [Fact]
        public void ProfileCreatedInTheWindow_IsFoundAfterARestart()
        {
            using var game = new GameHost();
            Assert.True(game.RunUntil(() => game.IsShown<CreateProfileWindow>()));
            InputField name = game.Find<CreateProfileWindow>("Name").GetComponent<InputField>();

            game.Click<CreateProfileWindow>("Create");
            // Pressing Create while the name field is still empty leaves the window open.
            Assert.True(game.IsShown<CreateProfileWindow>());
            name.text = "Ann Lee";
            game.Click<CreateProfileWindow>("Create");
            Assert.True(game.RunUntil(() => game.IsShown<DifficultySwitchWindow>() && !game.IsShown<CreateProfileWindow>()));

            game.Restart();
            Assert.True(game.RunUntil(() => game.State == GameState.Menu));
            // Waits up to 600 frames for the profile window, which must not come back once a
            // profile exists.
            game.RunUntil(() => game.IsShown<CreateProfileWindow>(), 600);

            Assert.False(game.IsShown<CreateProfileWindow>());
            var saves = game.Resolve<ISaveManager>();
            // The display name is stored with its space removed.
            Assert.Equal("AnnLee", saves.GetActiveStorageReference().DisplayName);
            Assert.Single(saves.GetAvailableStorageReferences());
        }
    }
}
