/*
 * Tests the comic flow. The menu's chapter button plays a comic picture by picture and then starts
 * loading the first level. A comic already seen can be opened from the map and skipped back to the
 * map. The comics manager looks comics up by chapter and by level. On(number) registers with
 * TestScene a setup that fills the comic scene with two generated pictures; both scene tests call
 * it inside their start callback, before any button is clicked.
 */
using System.Linq;
using Game.Managers.ComicsManager;
using Game.Managers.GameManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Game.UI.ComicsSwitcher;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menu
{
    public class ComicsTests
    {
        /// <summary>
        /// comics_{number}: the table's comic gets two pictures, each a 4 s animation over 2 s of narration, on a root of their own ahead of
        /// the comic's: a picture hides itself when injected, so it must be injected before the comic, which starts the first one.
        /// </summary>
        private static void On(int number)
        {
            TestScene.On("comics_" + number, s =>
            {
                var pictures = new Comics[2];
                for (int i = 0; i < 2; i++)
                {
                    // The picture's animator controller is given a single "Play" state 4 s long
                    // through its m_States field, which sets the length of the picture's
                    // animation.
                    var controller = TestScene.Set(new RuntimeAnimatorController(), "m_States",
                        new[] { new RuntimeAnimatorController.State { name = "Play", length = 4 } });
                    Animator animator = s.Add<Animator>($"Pictures/Picture{i}/Animation");
                    animator.runtimeAnimatorController = controller;
                    AudioSource audio = s.Add<AudioSource>($"Pictures/Picture{i}/Narration");
                    // 16000 mono samples at 8000 Hz make the 2 s narration clip.
                    audio.clip = AudioClip.Create("Narration" + i, 2 * 8000, 1, 8000, false);
                    pictures[i] = s.Add<Comics>($"Pictures/Picture{i}", "_animator", animator, "_audio", audio, "_text", $"comics.{number}.{i}");
                }
                s.At("Pictures").transform.SetAsFirstSibling();
                // First throws if no root object carries a ComicsSwitcher, so the comic scene must
                // provide one for this setup to succeed.
                s.gameObject.scene.GetRootGameObjects().Select(g => g.GetComponent<ComicsSwitcher>()).First(c => c != null).Comics = pictures;
            });
        }

        [Fact]
        public void FirstComic_PlaysPictureByPicture_ThenTheFirstLevelLoads()
        {
            using GameHost game = MenuScene.Start(g => On(0));
            Program.Click(GameObject.Find(MenuScene.Chapter));
            Assert.Equal(GameState.Comics, game.State);
            // Only the first picture is shown at the start, with its own text key.
            Assert.True(game.RunUntil(() => GameObject.Find("Pictures/Picture0") != null));
            Assert.Null(GameObject.Find("Pictures/Picture1"));
            Assert.Equal("comics.0.0", GameObject.Find("Comics(Clone)/Text").GetComponent<Text>().text);

            Program.Click(GameObject.Find("Comics(Clone)/Next"));
            // Clicking Next swaps the pictures: the second appears within 10 frames and the first
            // is gone.
            Assert.True(game.RunUntil(() => GameObject.Find("Pictures/Picture1") != null, 10));
            Assert.Null(GameObject.Find("Pictures/Picture0"));
            Assert.Equal("comics.0.1", GameObject.Find("Comics(Clone)/Text").GetComponent<Text>().text);

            // With no further click, the game moves on to level loading within 180 frames. The
            // save then holds level 0 and marks comics_0 as seen.
            Assert.True(game.RunUntil(() => game.State == GameState.LevelLoading, 3 * 60));
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();
            Assert.Equal(0, storage.GetCurrentLevel());
            Assert.True(storage.Has("comics_0"));
        }

        [Fact]
        public void ASeenComic_ChosenOnTheMap_CanBeSkippedBackToItsChapterMap()
        {
            using GameHost game = MapScene.Start(1, g =>
            {
                On(1);
                MenuScene.Complete(g, 0, 15);
                // Marking comics_1 as seen is what this test relies on for the comic to be
                // skippable.
                g.Resolve<ISaveManager>().GetActiveStorage().Set("comics_1", true);
            });
            Program.Click(GameObject.Find("MapCanvas/Scroll/Content/Comics1/Button"));
            Assert.Equal(GameState.Comics, game.State);
            Assert.True(game.RunUntil(() => SceneManager.GetSceneByName("comics_1").isLoaded && GameObject.Find("Comics(Clone)/Skip") != null));

            Program.Click(GameObject.Find("Comics(Clone)/Skip"));

            Assert.True(game.RunUntil(() => game.State == GameState.Map, 60));
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();
            // Skipping leaves the save's level, chapter and comic as 15, 1 and 1.
            Assert.Equal((15, 1, 1), (storage.GetCurrentLevel(), storage.GetCurrentChapter(), storage.GetCurrentComics()));
        }

        [Fact]
        public void Lookup_FindsAComicByChapter_AndByTheLevelPlayedAfterIt()
        {
            using var game = new GameHost();
            var comics = game.Resolve<ComicsManager>();
            // Chapter 2's comic is followed by level 30, and level 60 leads to comic 4. Level 31
            // and chapter 7 have no comic, so both lookups return null.
            Assert.Equal(30, comics.GetComicsForChapter(2).LevelAfterPlay);
            Assert.Equal(4, comics.GetComicsForLevel(60).ComicsNumber);
            Assert.Null(comics.GetComicsForLevel(31));
            Assert.Null(comics.GetComicsForChapter(7));
        }
    }
}
