using Game.Entities.Puzzle;
using Game.Managers.GameManager;
using Game.Managers.PuzzleManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.Tests.Support;
using Game.UI.Bonus;
using Game.UI.Buttons;
using Game.UI.MainMenu;
using Game.UI.Puzzle;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menu
{
    public class PuzzleTests
    {
        /// <summary>puzzle_{chapter}: the header, the collected count, the exit and chapter buttons, and two jigsaw pieces.</summary>
        private static void On(int chapter)
        {
            TestScene.On("puzzle_" + chapter, s =>
            {
                s.Bind(s.Add<Text>("PuzzleCanvas/Header"), "PuzzleHeaderText");
                s.Bind(s.Add<TextMesh>("PuzzleName"), "PuzzleName");
                s.Add<UIPuzzleCanvas>("PuzzleCanvas");
                s.Bind(s.Add<Text>("PuzzleCanvas/Bonus"), "BonusText");
                s.Add<BonusUI>("PuzzleCanvas/Bonus");
                s.Bind(s.Add<Button>("PuzzleCanvas/Exit"), "PuzzleExitButton");
                s.Bind(s.Add<Text>("PuzzleCanvas/Exit/Text"), "PuzzleExitText");
                s.Add<UIPuzzleExitButton>("PuzzleCanvas/Exit");
                s.Add<UIPuzzleChangeButton>("PuzzleCanvas/Next", "Button", s.Add<Button>("PuzzleCanvas/Next"), "Mode", UIPuzzleChangeButton.eMode.Forward);
                s.Add<UIPuzzleChangeButton>("PuzzleCanvas/Previous", "Button", s.Add<Button>("PuzzleCanvas/Previous"), "Mode", UIPuzzleChangeButton.eMode.Backward);
                for (int piece = 1; piece <= 2; piece++)
                {
                    GameObject part = new GameObject(chapter + "_" + piece);
                    part.transform.position = new Vector3(-2 + 4 * (piece - 1), 0, 0);
                    part.AddComponent<SpriteRenderer>();
                    part.AddComponent<BoxCollider2D>().size = Vector2.one;
                    part.AddComponent<JigsawPart>().DefaultPosition = Vector3.zero;
                }
            });
        }

        private static GameHost OpenPuzzle(int completed)
        {
            GameHost game = MapScene.Start(prepare: g =>
            {
                On(0);
                On(1);
                MenuScene.Complete(g, 0, completed);
                g.Resolve<PuzzleManager>().CollectPuzzleOnLevel(1, "Player");
                g.Resolve<PuzzleManager>().CollectPuzzleOnLevel(5, "Player");
            });
            Program.Click(GameObject.Find("MapCanvas/Puzzle"));
            Assert.True(game.RunUntil(() => GameObject.Find("PuzzleCanvas/Exit") != null));
            return game;
        }

        [Fact]
        public void PuzzleScreen_ShowsTheChaptersPuzzle_AndItsExitReturnsToTheMap()
        {
            using GameHost game = OpenPuzzle(5);
            Assert.Equal(GameState.Puzzle, game.State);
            Assert.True(SceneManager.GetSceneByName("puzzle_0").isLoaded);
            var localization = game.Resolve<LocalizationSystem>();
            Assert.Equal(localization._("ui.window.win.bonus", " 2/15"), GameObject.Find("PuzzleCanvas/Bonus").GetComponent<Text>().text);
            Assert.Equal(localization._("ui.puzzle.name.0"), GameObject.Find("PuzzleCanvas/Header").GetComponent<Text>().text);
            Assert.NotNull(GameObject.Find("0_1"));
            Assert.Null(GameObject.Find("0_2"));
            Assert.Null(GameObject.Find("PuzzleCanvas/Next"));
            Assert.Null(GameObject.Find("PuzzleCanvas/Previous"));

            Program.Click(GameObject.Find("PuzzleCanvas/Exit"));
            Assert.True(game.RunUntil(() => GameObject.Find(MapScene.Play) != null));
            Assert.Equal(GameState.Map, game.State);
            Assert.False(SceneManager.GetSceneByName("puzzle_0").isLoaded);
        }

        [Fact]
        public void PuzzleScreen_StepsToTheNextChaptersPuzzle_OnceThisChapterIsDone()
        {
            using GameHost game = OpenPuzzle(16);
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();

            Program.Click(GameObject.Find("PuzzleCanvas/Next"));

            Assert.True(game.RunUntil(() => SceneManager.GetSceneByName("puzzle_1").isLoaded && GameObject.Find("PuzzleCanvas/Exit") != null));
            Assert.Equal((GameState.Puzzle, 1, 15), (game.State, storage.GetCurrentChapter(), storage.GetCurrentLevel()));
            Assert.Null(GameObject.Find("PuzzleCanvas/Next"));
            Assert.NotNull(GameObject.Find("PuzzleCanvas/Previous"));
        }

        [Fact]
        public void JigsawPiece_DraggedOnThePuzzleScreen_IsWhereItWasLeftAfterARestart()
        {
            using GameHost game = OpenPuzzle(5);
            GameObject piece = GameObject.Find("0_1");
            Camera camera = Camera.main;
            Vector3 from = camera.WorldToScreenPoint(piece.transform.position);
            Vector3 to = camera.WorldToScreenPoint(new Vector3(1.5f, -1f, 0));

            Input.SetMousePosition(from);
            Input.PressMouse(0);
            EngineLoop.Frames(2);
            Input.SetMousePosition(to);
            EngineLoop.Frames(2);
            Input.ReleaseMouse(0);
            EngineLoop.Frames(2);
            Vector3 dropped = piece.transform.position;
            Assert.Equal(1.5f, dropped.x, 2);
            Assert.Equal(-1f, dropped.y, 2);

            game.Restart();
            On(0);
            game.Resolve<ISaveManager>().GetCommonStorage().Set("first_start_app", true);
            Assert.True(game.RunUntil(() => game.State == GameState.Menu));
            game.ChangeState(GameState.Puzzle);
            Assert.True(game.RunUntil(() => GameObject.Find("0_1") != null));
            Assert.Equal(dropped, GameObject.Find("0_1").transform.position);
        }
    }
}
