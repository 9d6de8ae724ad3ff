/*
 * Tests of the puzzle screen reached from the map. On registers a test scene named
 * puzzle_{chapter} that holds the widgets and fifteen jigsaw pieces. OpenPuzzle registers chapters
 * 0 and 1, starts the map with levels completed and pieces collected, and clicks the map's puzzle
 * button until the puzzle's exit button exists. Drag feeds mouse input through the main camera,
 * while the gamepad test attaches an InControl device instead. The tests then check game state,
 * loaded scenes, texts, piece positions and groups, and placements kept across a restart.
 */
using System.Linq;
using Game.Entities.Puzzle;
using Game.Entities.Settings;
using Game.Managers.GameManager;
using Game.Managers.PuzzleManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.ControlSettings;
using Game.Systems.LocalizationSystem;
using Game.Tests.Support;
using Game.UI.Bonus;
using Game.UI.Buttons;
using Game.UI.MainMenu;
using Game.UI.Puzzle;
using InControl;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menu
{
    public class PuzzleTests
    {
        /// <summary>
        /// puzzle_{chapter}: the header, the collected count, the exit and chapter buttons, the finished picture, the cursor a
        /// gamepad moves, and fifteen jigsaw pieces: the first at (-2,0), the others in their solved places in a row at y 2,
        /// the first with a slot for each of them.
        /// </summary>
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
                // Each change button gets its Button and Mode given as name and value pairs:
                // Forward for Next, Backward for Previous.
                s.Add<UIPuzzleChangeButton>("PuzzleCanvas/Next", "Button", s.Add<Button>("PuzzleCanvas/Next"), "Mode", UIPuzzleChangeButton.eMode.Forward);
                s.Add<UIPuzzleChangeButton>("PuzzleCanvas/Previous", "Button", s.Add<Button>("PuzzleCanvas/Previous"), "Mode", UIPuzzleChangeButton.eMode.Backward);
                // The picture prefab is renamed {chapter}_Picture, the name the completion test
                // finds it by.
                Object.Instantiate(Resources.Load<GameObject>("Scenes/PuzzlePicture")).name = chapter + "_Picture";
                s.Add<SpriteRenderer>("Cursor");
                s.Bind(s.Add<GamepadPuzzleCursor>("Cursor"), interfaces: true);
                Transform first = null;
                for (int piece = 1; piece <= 15; piece++)
                {
                    GameObject part = new GameObject(chapter + "_" + piece);
                    // Solved places run along y 2 at x = piece * 0.5 - 4. Piece 1's place is -3.5,
                    // piece 2's is -3 and piece 15's is 3.5.
                    var solved = new Vector3(piece * 0.5f - 4, 2, 0);
                    // Only piece 1 starts away from its place, at (-2,0), so it is the only piece
                    // left to solve.
                    part.transform.position = piece == 1 ? new Vector3(-2, 0, 0) : solved;
                    part.AddComponent<SpriteRenderer>();
                    part.AddComponent<BoxCollider2D>().size = Vector2.one;
                    part.AddComponent<JigsawPart>().DefaultPosition = solved;
                    // Piece 1 gets no slot of its own. It is kept so that every later slot can be
                    // parented to it.
                    if (piece == 1)
                    {
                        first = part.transform;
                        continue;
                    }
                    var slot = new GameObject("Slot").AddComponent<JigsawPartSlot>();
                    slot.slotObject = part.GetComponent<JigsawPart>();
                    // Each slot sits under piece 1 at its piece's offset from piece 1's place
                    // (-3.5,2). For example, piece 2's slot is at local (0.5,0,0), so once piece 1
                    // is at its place every slot lies on its piece.
                    slot.transform.SetParent(first, false);
                    slot.transform.localPosition = solved - new Vector3(-3.5f, 2, 0);
                }
            });
        }

        /// <summary>The map's puzzle button with levels 0..completed-1 done and the pieces of the given levels collected (those of levels 1 and 5 if none are given).</summary>
        private static GameHost OpenPuzzle(int completed, params int[] collected)
        {
            // The prepare callback runs before the map starts. It registers both chapter scenes,
            // completes levels 0..completed-1 and collects pieces for profile "Player".
            GameHost game = MapScene.Start(prepare: g =>
            {
                On(0);
                On(1);
                MenuScene.Complete(g, 0, completed);
                foreach (int level in collected.Length > 0 ? collected : new[] {1, 5}) g.Resolve<PuzzleManager>().CollectPuzzleOnLevel(level, "Player");
            });
            Program.Click(GameObject.Find("MapCanvas/Puzzle"));
            // Waits until the exit button exists, which happens only once the puzzle scene is
            // loaded and built.
            Assert.True(game.RunUntil(() => GameObject.Find("PuzzleCanvas/Exit") != null));
            return game;
        }

        [Fact]
        public void PuzzleScreen_ShowsTheChaptersPuzzle_AndItsExitReturnsToTheMap()
        {
            using GameHost game = OpenPuzzle(5);
            // With five levels done the screen shows chapter 0. The bonus text reads 2/15 for the
            // two collected pieces, and the header uses chapter 0's localized name.
            Assert.Equal(GameState.Puzzle, game.State);
            Assert.True(SceneManager.GetSceneByName("puzzle_0").isLoaded);
            var localization = game.Resolve<LocalizationSystem>();
            Assert.Equal(localization._("ui.window.win.bonus", " 2/15"), GameObject.Find("PuzzleCanvas/Bonus").GetComponent<Text>().text);
            Assert.Equal(localization._("ui.puzzle.name.0"), GameObject.Find("PuzzleCanvas/Header").GetComponent<Text>().text);
            // Switching to the "ru" asset updates the PuzzleName text mesh to the localized
            // header.
            localization.SelectAsset("ru");
            Assert.Equal(localization._("ui.window.puzzle.header"), GameObject.Find("PuzzleName").GetComponent<TextMesh>().text);
            // Only collected pieces are active: 0_1 is found and 0_2 is not. Neither chapter
            // button appears while chapter 0 is unfinished.
            Assert.NotNull(GameObject.Find("0_1"));
            Assert.Null(GameObject.Find("0_2"));
            Assert.Null(GameObject.Find("PuzzleCanvas/Next"));
            Assert.Null(GameObject.Find("PuzzleCanvas/Previous"));

            // Exit returns to the map state and unloads puzzle_0.
            Program.Click(GameObject.Find("PuzzleCanvas/Exit"));
            Assert.True(game.RunUntil(() => GameObject.Find(MapScene.Play) != null));
            Assert.Equal(GameState.Map, game.State);
            Assert.False(SceneManager.GetSceneByName("puzzle_0").isLoaded);
        }

        [Fact]
        public void PuzzleScreen_StepsToTheNextChaptersPuzzle_OnceThisChapterIsDone()
        {
            using GameHost game = OpenPuzzle(16);
            // With 16 levels done chapter 0 is finished, so Next is present.
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();

            // Clicking Next loads puzzle_1 and saves chapter 1 with current level 15. On the last
            // chapter only Previous remains.
            Program.Click(GameObject.Find("PuzzleCanvas/Next"));

            Assert.True(game.RunUntil(() => SceneManager.GetSceneByName("puzzle_1").isLoaded && GameObject.Find("PuzzleCanvas/Exit") != null));
            Assert.Equal((GameState.Puzzle, 1, 15), (game.State, storage.GetCurrentChapter(), storage.GetCurrentLevel()));
            Assert.Null(GameObject.Find("PuzzleCanvas/Next"));
            Assert.NotNull(GameObject.Find("PuzzleCanvas/Previous"));
        }

        /// <summary>The mouse pressed at from, moved to to and released, two frames each.</summary>
        private static void Drag(Vector3 from, Vector3 to)
        {
            // World points are converted with Camera.main into the screen position the mouse input
            // reads. Press, move and release each get two frames.
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(from));
            Input.PressMouse(0);
            EngineLoop.Frames(2);
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(to));
            EngineLoop.Frames(2);
            Input.ReleaseMouse(0);
            EngineLoop.Frames(2);
        }

        [Fact]
        public void JigsawPiece_DraggedOnThePuzzleScreen_IsWhereItWasLeftAfterARestart()
        {
            using GameHost game = OpenPuzzle(5);
            // Piece 1 is dragged from (-2,0) to (1.5,-1), far from its place, so it must stay
            // exactly where it was dropped.
            GameObject piece = GameObject.Find("0_1");
            Drag(piece.transform.position, new Vector3(1.5f, -1f, 0));
            Vector3 dropped = piece.transform.position;
            Assert.Equal(1.5f, dropped.x, 2);
            Assert.Equal(-1f, dropped.y, 2);

            // After the restart only chapter 0's scene is registered again, and first_start_app is
            // set in common storage before waiting for the menu.
            game.Restart();
            On(0);
            game.Resolve<ISaveManager>().GetCommonStorage().Set("first_start_app", true);
            Assert.True(game.RunUntil(() => game.State == GameState.Menu));
            // The puzzle state is entered straight from the menu. The piece must be at exactly the
            // dropped position, so the placement survives the restart.
            game.ChangeState(GameState.Puzzle);
            Assert.True(game.RunUntil(() => GameObject.Find("0_1") != null));
            Assert.Equal(dropped, GameObject.Find("0_1").transform.position);
        }

        [Fact]
        public void TheLastPiece_DroppedNearItsPlace_SnapsToItsNeighbours_AndCompletesThePuzzle_WhosePictureFadesIn()
        {
            using GameHost game = OpenPuzzle(5, Enumerable.Range(1, 15).ToArray());
            // The finished picture starts fully transparent.
            var picture = GameObject.Find("0_Picture").GetComponent<SpriteRenderer>();
            Assert.Equal(0f, picture.color.a);

            // Within a unit of its place (-3.5,2) beside the row of the other fourteen.
            Drag(new Vector3(-2, 0, 0), new Vector3(-3.2f, 1.6f, 0));

            // Dropping piece 1 within reach of its place completes chapter 0 for "Player".
            Assert.True(game.Resolve<PuzzleManager>().IsPuzzleCompleted("Player", 0));
            var pieces = Object.FindObjectsOfType<JigsawPart>();
            Assert.Equal(15, pieces.Length);
            // All 15 pieces end exactly at their DefaultPosition with renderer and collider
            // disabled, compared as one tuple per piece.
            Assert.All(pieces, p => Assert.Equal((p.DefaultPosition, false, false), (p.transform.position, p.GetComponent<SpriteRenderer>().enabled, p.GetComponent<Collider2D>().enabled)));
            // Right after completion the alpha lies between 0.01 and 0.5, and it reaches 1 within
            // 60 frames, so the picture fades in over frames.
            Assert.InRange(picture.color.a, 0.01f, 0.5f);
            Assert.True(game.RunUntil(() => picture.color.a == 1, 60));
        }

        [Fact]
        public void APiece_SnappedToOneOfTwoJoinedPieces_JoinsThemBoth()
        {
            using GameHost game = OpenPuzzle(5, 1, 2, 3);
            // The pieces are indexed 0..2 in this array for 0_1, 0_2 and 0_3.
            var parts = new[] {"0_1", "0_2", "0_3"}.Select(n => GameObject.Find(n).GetComponent<JigsawPart>()).ToArray();
            // Pieces 2 and 3 are already joined, and the first piece borders piece 2 alone.
            (parts[1].Group, parts[2].Group) = (new[] {parts[2]}, new[] {parts[1]});
            // Removing piece 1's slot for piece 3 leaves piece 2's slot as the only one it can
            // snap to.
            Object.Destroy(parts[0].GetComponentsInChildren<JigsawPartSlot>().Single(x => x.slotObject == parts[2]).gameObject);

            Drag(new Vector3(-2, 0, 0), new Vector3(-3.2f, 1.6f, 0));

            // Each Group ends with two entries: piece 1 joins 2 and 3, and 2 and 3 each gain piece
            // 1 beside their earlier partner.
            Assert.Equal(new[] {2, 2, 2}, parts.Select(p => p.Group.Length));
        }

        [Fact]
        public void AGamepad_MovesTheCursorWithItsStick_AndItsButtonDragsThePieceUnderIt()
        {
            using GameHost game = OpenPuzzle(5);
            // The cursor's renderer stays off until the gamepad is enabled in the control settings
            // and a device is attached.
            var cursor = GameObject.Find("Cursor");
            var piece = GameObject.Find("0_1").transform;
            Assert.False(cursor.GetComponent<SpriteRenderer>().enabled);
            var pad = new InputDevice("Pad");
            game.Resolve<ControllSettings>().Gamepad = true;
            InControl.InputManager.AttachDevice(pad);
            EngineLoop.Frames(2);
            Assert.True(cursor.GetComponent<SpriteRenderer>().enabled);

            // 0.2 units a frame with the stick full over: from (0,0) to the piece at (-2,0), the piece left where it is.
            pad.Press(InputControlType.LeftStickLeft);
            // The move to x -2 takes ten frames at 0.2 a frame, so twelve frames leave slack. With
            // the button not held, the piece stays put.
            Assert.True(game.RunUntil(() => cursor.transform.position.x < -1.9f, 12));
            pad.Release(InputControlType.LeftStickLeft);
            EngineLoop.Frames(2);
            Assert.Equal(new Vector3(-2, 0, 0), piece.position);
            // Holding Action1 grabs the piece under the cursor. Moving down one unit takes five
            // frames at 0.2, so seven leave slack.
            pad.Press(InputControlType.Action1);
            EngineLoop.Frames(2);
            pad.Press(InputControlType.LeftStickDown);
            Assert.True(game.RunUntil(() => cursor.transform.position.y < -0.9f, 7));
            pad.Release(InputControlType.LeftStickDown);
            EngineLoop.Frames(2);
            pad.Release(InputControlType.Action1);
            EngineLoop.Frames(2);

            // Dropped where the cursor took it, a unit down; the cursor moves on alone.
            (float, float) Place(Transform t) => ((float) System.Math.Round(t.position.x, 2), (float) System.Math.Round(t.position.y, 2));
            // Place rounds to two decimals, so positions reached by repeated 0.2 steps compare
            // equal to whole values.
            Assert.Equal(((-2f, -1f), (-2f, -1f)), (Place(piece), Place(cursor.transform)));
            // After release, five frames right move only the cursor past -1.5, and the piece stays
            // at (-2,-1).
            pad.Press(InputControlType.LeftStickRight);
            EngineLoop.Frames(5);
            Assert.Equal((-2f, -1f), Place(piece));
            Assert.True(cursor.transform.position.x > -1.5f);
        }
    }
}
