/*
 * Drives the chapter map. The play button and level stands start levels, and a stand is selected
 * before it starts. Gamepad steps move the selection across levels and into a chapter comic,
 * chapter buttons load neighbouring maps or a comic, and the menu button returns to a menu whose
 * background depends on progress. Each test starts through MapScene.Start with a chapter and a
 * prepare step, which registers extra map scenes and completes levels through MenuScene.Complete
 * before the map loads. Progress is read back from the save storage's current level, chapter,
 * comic and level type.
 */
using System.Collections.Generic;
using Game.Managers.GameManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Game.Systems.ControlSettings;
using InControl;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Menu
{
    public class MapTests
    {
        private static GameObject At(string path) => GameObject.Find(path);

        /// <summary>
        /// GameObject.Find finds only active objects, so a hidden marker counts as not shown.
        /// </summary>
        private static bool Shown(string path) => At(path) != null;

        [Fact]
        public void PlayButton_LoadsTheCurrentLevel()
        {
            using GameHost game = MapScene.Start();
            // With no chapter given, the map for chapter 0 is loaded.
            Assert.Equal(GameState.Map, game.State);
            Assert.True(SceneManager.GetSceneByName("map_0").isLoaded);
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();

            GameObject play = At(MapScene.Play);
            // Play starts loading at once, keeps level 0 as current with the Current type, and
            // hides itself.
            Program.Click(play);

            Assert.Equal(GameState.LevelLoading, game.State);
            Assert.Equal(0, storage.GetCurrentLevel());
            Assert.Equal(ELevelType.Current, storage.GetTypeLevel());
            Assert.False(play.activeSelf);
        }

        [Fact]
        public void Stands_FirstClickSelects_SecondClickStarts_LockedOnesStayUnselected()
        {
            using GameHost game = MapScene.Start(prepare: g => MenuScene.Complete(g, 0, 2));
            // Complete(g, 0, 2) completes levels 0 and 1, so level 2 is current.
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();
            Assert.Equal(2, storage.GetCurrentLevel());
            Assert.True(Shown("MapCanvas/Scroll/Content/Level2/Current") && Shown("MapCanvas/Scroll/Content/Level2/Hero"));
            // Stand numbers are one-based chapter.level: level 2 reads 1.3.
            Assert.Equal("1.3", At("MapCanvas/Scroll/Content/Level2/Number").GetComponent<UnityEngine.UI.Text>().text);

            // Level3 lies past the progress, so the click leaves the selection at 2.
            Program.Click(At("MapCanvas/Scroll/Content/Level3"));
            Assert.Equal(2, storage.GetCurrentLevel());
            Program.Click(At("MapCanvas/Scroll/Content/Level1"));
            Assert.Equal(1, storage.GetCurrentLevel());
            Assert.True(Shown("MapCanvas/Scroll/Content/Level1/Current"));
            Assert.False(Shown("MapCanvas/Scroll/Content/Level2/Current"));
            Assert.Equal(GameState.Map, game.State);
            var content = (RectTransform)At("MapCanvas/Scroll/Content").transform;
            // Selecting scrolls the map; the content must reach x = -300 within a limit of 60.
            Assert.True(game.RunUntil(() => content.anchoredPosition.x == -300, 60));

            // A second click on the selected stand starts the level.
            Program.Click(At("MapCanvas/Scroll/Content/Level1"));
            Assert.Equal(GameState.LevelLoading, game.State);
            Assert.Equal(1, storage.GetCurrentLevel());
        }

        [Fact]
        public void GamepadSteps_WalkTheCompletedLevels_AndStopAtTheChapterComic()
        {
            using GameHost game = MapScene.Start(1, g =>
            {
                // Levels 0 to 16 are completed, so 17 is current, inside chapter 1.
                MenuScene.Complete(g, 0, 17);
                g.Resolve<ControllSettings>().Gamepad = true;
            });
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();
            Assert.Equal(17, storage.GetCurrentLevel());
            // A virtual InControl device is attached and given a frame to be picked up.
            var pad = new InputDevice("Pad");
            InputManager.AttachDevice(pad);
            EngineLoop.Frame();
            var steps = new List<(int, int)>();
            // Each step is a press and a release, one frame each, then records the current level
            // and comic.
            void Step(InputControlType control)
            {
                pad.Press(control);
                EngineLoop.Frame();
                pad.Release(control);
                EngineLoop.Frame();
                steps.Add((storage.GetCurrentLevel(), storage.GetCurrentComics()));
            }

            Step(InputControlType.DPadRight);
            Step(InputControlType.DPadLeft);
            Step(InputControlType.DPadLeft);
            Step(InputControlType.DPadLeft);
            Step(InputControlType.DPadRight);

            // Right from 17 stays at 17; left walks to 16 and 15; left from 15, the first level of
            // chapter 1, reaches comic 1 with level 14; right comes back to 15 with the comic
            // value at -1.
            Assert.Equal(new[] { (17, -1), (16, -1), (15, -1), (14, 1), (15, -1) }, steps);
        }

        [Fact]
        public void ChapterSwitch_OpensTheOtherChaptersMap_OrTheComicOfTheChapterJustReached()
        {
            using GameHost game = MapScene.Start(1, g =>
            {
                // map_0 and map_2 get test builds so both chapter buttons have maps; 31 completed
                // levels put current level 31 in chapter 2.
                MapScene.On(0);
                MapScene.On(2);
                MenuScene.Complete(g, 0, 31);
            });
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();
            Assert.True(Shown("MapCanvas/NextChapter") && Shown("MapCanvas/PreviousChapter"));

            Program.Click(At("MapCanvas/PreviousChapter"));
            Assert.True(game.RunUntil(() => SceneManager.GetSceneByName("map_0").isLoaded && Shown(MapScene.Play)));
            // Chapter 0 opens at level 0, and its map has no previous-chapter button.
            Assert.Equal((GameState.Map, 0, 0), (game.State, storage.GetCurrentChapter(), storage.GetCurrentLevel()));
            Assert.False(Shown("MapCanvas/PreviousChapter"));

            Program.Click(At("MapCanvas/NextChapter"));
            Assert.True(game.RunUntil(() => SceneManager.GetSceneByName("map_1").isLoaded && Shown(MapScene.Play)));
            // Chapter 1's map opens at its first level, 15.
            Assert.Equal((GameState.Map, 1, 15), (game.State, storage.GetCurrentChapter(), storage.GetCurrentLevel()));

            Program.Click(At("MapCanvas/NextChapter"));
            // Moving on to chapter 2, which level 31 has just reached, goes to its comic in the
            // Comics state rather than a map.
            Assert.Equal((GameState.Comics, 2, 2), (game.State, storage.GetCurrentChapter(), storage.GetCurrentComics()));
        }

        [Fact]
        public void ALevelOfTheShippedPack_LoadsAfterAMapInPack2_ThePackStaysOnTheDevice()
        {
            using GameHost game = MapScene.Start(2, g =>
            {
                MapScene.On(1);
                MenuScene.Complete(g, 0, 38);
            });

            // The menu, entered at level 38, fetches pack 2 ahead and drops the one before.
            Program.Click(At(MapScene.Menu));
            // Back in the menu, the chapter button leads to chapter 2's map, and from there to
            // chapter 1.
            Assert.True(game.RunUntil(() => Shown(MenuScene.Chapter)));
            Program.Click(At(MenuScene.Chapter));
            Assert.True(game.RunUntil(() => SceneManager.GetSceneByName("map_2").isLoaded && Shown(MapScene.Play)));
            Program.Click(At("MapCanvas/PreviousChapter"));
            Assert.True(game.RunUntil(() => SceneManager.GetSceneByName("map_1").isLoaded && Shown(MapScene.Play)));
            // The first press selects stand 18 and the second starts it.
            Program.Click(At("MapCanvas/Scroll/Content/Level18"));
            Program.Click(At("MapCanvas/Scroll/Content/Level18"));

            Assert.True(game.RunUntil(() => SceneManager.GetSceneByName("level_18").isLoaded));
            // No Remove #1 pack line may appear in the log while level_18 loads.
            Assert.False(game.Logged("Remove #1 pack"));
        }

        [Fact]
        public void MenuButton_ReturnsToTheMenu_WhoseBackgroundFollowsTheProgress()
        {
            using GameHost game = MapScene.Start(1, g => MenuScene.Complete(g, 0, 20));

            Program.Click(At(MapScene.Menu));

            // The state changes at once; the scene and its background appear only after loading,
            // hence the wait.
            Assert.Equal(GameState.Menu, game.State);
            Assert.True(game.RunUntil(() => SceneManager.GetSceneByName("menu").isLoaded && At("MenuCanvas/MenuBackground") != null));
            Assert.Equal("Desert", At("MenuCanvas/MenuBackground").GetComponent<UnityEngine.UI.Image>().sprite.name);
        }
    }
}
