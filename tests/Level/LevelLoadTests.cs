/*
 * Walks a level from the map into play through the game host. The level scene is built by
 * SmallLevel, and its times come from a patch file and RemoteSettings set in the callback passed
 * to ToMenu. Both tests check that play waits in PreGameplay until the loading window and the
 * briefing are closed. Play then starts on the first input, a mouse press or a gamepad button.
 */
using System.IO;
using Game.Managers.GameManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.LoadingLevelWindow;
using InControl;
using UnityEngine;
using Xunit;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Game.Tests.Level
{
    public class LevelLoadTests
    {
        [Fact]
        public void PlayFromTheMap_LoadsThePacksLevelScene_WithItsSettings_AndATapAfterTheBriefingStartsPlay()
        {
            using var game = GameHost.ToMenu(() =>
            {
                // The patch gives level 3 a full time of 150 and a gold time of 70.
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "patch_level.json"), "{\"levels\": {\"3\": {\"level_time\": 150, \"level_gold_time\": 70}}}");
                RemoteSettings.SetValue("level_3_silver_time", 25);
            });
            LevelHost.OnLevelScene(LevelHost.SmallLevel);
            // One recorded fail makes the loaded settings report a FailCount of 1.
            game.Resolve<ISaveManager>().GetActiveStorage().IncreaseFailLevelCount(3);
            // The map's level button and then the play button.
            game.SelectLevel(3);
            game.ChangeState(GameState.LevelLoading);

            Assert.True(game.IsShown<LoadingLevelWindow>());
            Assert.True(game.RunUntil(() => game.State == GameState.PreGameplay));
            var scene = SceneManager.GetSceneByName("level_3");
            Assert.Equal("Assets/Levels/3/level_3.unity", scene.path);
            Assert.True(game.IsShown<BriefingWindow>());
            Assert.True(game.Resolve<GamePauseManager>().IsPaused());
            var settings = LevelHost.LoadedLevel().Resolve<LevelSettingsManager>();
            // Level 3, with full and gold time from the patch file, silver time from
            // RemoteSettings and one fail.
            Assert.Equal((3, 150, 70, 25, 1), (settings.GetCurrentLevel(), settings.GetLevelSettings().FullTime,
                settings.GetLevelSettings().GoldTime, settings.GetLevelSettings().SilverTime, settings.GetLevelSettings().FailCount));

            game.Click<LoadingLevelWindow>("Continue");
            game.Click<BriefingWindow>("Play");
            game.RunUntil(() => false, 60);
            // A second after both windows close, the level is still waiting for input.
            Assert.Equal(GameState.PreGameplay, game.State);
            Input.PressMouse(0);
            // The press starts play within 5 frames and lifts the pause.
            Assert.True(game.RunUntil(() => game.State == GameState.Gameplay, 5));
            Input.ReleaseMouse(0);
            Assert.False(game.Resolve<GamePauseManager>().IsPaused());
            // The logged level number is one more than the level 3 that was played.
            Assert.Contains(game.Log, line => line.Contains("level_start level_number=4"));
        }

        [Fact]
        public void BeforePlay_InputCountsOnlyOnceTheLoadingWindowAndTheBriefingAreClosed_AGamepadAsMuchAsATap()
        {
            using var level = new LevelHost(build: LevelHost.SmallLevel);
            Assert.True(level.Load());
            var gamepad = new InputDevice();
            InputManager.AttachDevice(gamepad);
            gamepad.Press(InputControlType.DPadLeft);
            // A DPad press while the windows are open is ignored: 30 frames later the level is
            // still in PreGameplay.
            level.RunUntil(() => false, 30);
            Assert.Equal(GameState.PreGameplay, level.State);
            gamepad.Release(InputControlType.DPadLeft);

            level.Click<LoadingLevelWindow>("Continue");
            level.Click<BriefingWindow>("Play");
            level.RunUntil(() => false, 60);
            Assert.Equal(GameState.PreGameplay, level.State);
            gamepad.Press(InputControlType.DPadLeft);

            // The same press after the windows close starts play within 5 frames, as a tap does.
            Assert.True(level.RunUntil(() => level.State == GameState.Gameplay, 5));
        }
    }
}
