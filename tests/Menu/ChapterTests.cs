/*
 * Checks the chapter button and carousel in the main menu: which chapters are open for a given
 * number of completed levels, where the chapter button leads, and how stepping between chapters
 * locks the buttons while a cover moves. Menu starts the menu with levels completed from 0, the
 * first event marked and the current chapter saved. The tests click through it and read the saved
 * level and chapter back.
 */
using Game.Managers.GameManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menu
{
    public class ChapterTests
    {
        /// <summary>
        /// completed counts levels from 0, so a value of 20 completes levels 0 to 19.
        /// </summary>
        private static GameHost Menu(int completed, int chapter)
        {
            return MenuScene.Start(g =>
            {
                MenuScene.Complete(g, 0, completed);
                ISaveManager saves = g.Resolve<ISaveManager>();
                saves.GetCommonStorage().SetFirstEvent();
                saves.GetActiveStorage().SetCurrentChapter(chapter);
            });
        }

        private static GameObject At(string path) => GameObject.Find(path);

        [Fact]
        public void ChapterButton_OpensTheSavedChaptersMap_AtTheNextLevelToPlay()
        {
            using GameHost game = Menu(20, 1);
            MapScene.On(1);

            Program.Click(At(MenuScene.Chapter));

            Assert.Equal(GameState.Map, game.State);
            // With levels 0 to 19 done, the map opens at level 20, in the map_1 scene registered
            // by MapScene.On.
            Assert.Equal(20, game.Resolve<ISaveManager>().GetActiveStorage().GetCurrentLevel());
            Assert.True(game.RunUntil(() => SceneManager.GetSceneByName("map_1").isLoaded && At(MapScene.Play) != null));
        }

        [Fact]
        public void ChapterButton_OfALockedChapter_IsGreyedAndOpensNothing_AndTheLastChapterStartsAfterTheBonusLevels()
        {
            using (GameHost game = Menu(20, 2))
            {
                Button chapter = At(MenuScene.Chapter).GetComponent<Button>();
                Assert.False(chapter.interactable);
                // onClick.Invoke calls the listeners even though the button is not interactable,
                // so the state staying Menu shows that the click handler itself refuses a locked
                // chapter.
                chapter.onClick.Invoke();
                Assert.Equal(GameState.Menu, game.State);
                game.RunUntil(() => false, 10);
                Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.6f), At(MenuScene.Chapter + "/Text").GetComponent<Text>().color);
            }
            using (GameHost game = Menu(60, 4))
            {
                Program.Click(At(MenuScene.Chapter));
                Assert.Equal(GameState.Map, game.State);
                // With levels 0 to 59 done, the last chapter opens at level 64, after the four
                // bonus levels 60 to 63.
                Assert.Equal(64, game.Resolve<ISaveManager>().GetActiveStorage().GetCurrentLevel());
            }
            // 58 levels and the four bonus levels 60-63: chapter 4 needs 60 levels besides the bonus ones.
            using (GameHost game = MenuScene.Start(g =>
            {
                MenuScene.Complete(g, 0, 58);
                MenuScene.Complete(g, 60, 64);
                g.Resolve<ISaveManager>().GetCommonStorage().SetFirstEvent();
            }))
            {
                Assert.NotNull(At("MenuCanvas/Chapters/Chapter4/Lock"));
            }
        }

        [Fact]
        public void Carousel_StepsThroughTheChapters_LockingItsButtonsWhileACoverMoves()
        {
            using GameHost game = Menu(16, 0);
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();
            // On the first chapter there is no Backward button; with 16 levels done, chapters 0
            // and 1 are open and chapter 2 is locked behind a grey cover.
            Assert.Null(At("MenuCanvas/Chapters/Backward"));
            Assert.Null(At("MenuCanvas/Chapters/Chapter0/Lock"));
            Assert.Null(At("MenuCanvas/Chapters/Chapter1/Lock"));
            Assert.NotNull(At("MenuCanvas/Chapters/Chapter2/Lock"));
            Assert.Equal(Color.gray, At("MenuCanvas/Chapters/Chapter2/Cover").GetComponent<Image>().color);

            Button forward = At("MenuCanvas/Chapters/Forward").GetComponent<Button>();
            // Waits for Forward to become interactable again, which shows the previous move has
            // finished, before clicking.
            void Press(string button)
            {
                Assert.True(game.RunUntil(() => forward.interactable, 60));
                Program.Click(At(button));
            }
            Press("MenuCanvas/Chapters/Forward");
            // The chapter is saved at the click, and Forward stays disabled until the cover has
            // moved and chapter 1 starts floating.
            Assert.Equal(1, storage.GetCurrentChapter());
            Assert.False(forward.interactable);
            Assert.True(game.RunUntil(() => forward.interactable, 60));
            Assert.True(At("MenuCanvas/Chapters/Chapter1").GetComponent<Animation>().IsPlaying("FloatChapter"));
            Assert.NotNull(At("MenuCanvas/Chapters/Backward"));
            Assert.True(At(MenuScene.Chapter).GetComponent<Button>().interactable);

            Press("MenuCanvas/Chapters/Forward");
            // Chapter 2 is locked, so the chapter button is not interactable while it is shown.
            Assert.False(At(MenuScene.Chapter).GetComponent<Button>().interactable);
            Press("MenuCanvas/Chapters/Forward");
            Press("MenuCanvas/Chapters/Forward");
            Assert.Equal(4, storage.GetCurrentChapter());
            // Chapter 4 is the last, so Forward is gone, and Backward steps back to 3.
            Assert.Null(At("MenuCanvas/Chapters/Forward"));
            Press("MenuCanvas/Chapters/Backward");
            Assert.Equal(3, storage.GetCurrentChapter());
        }
    }
}
