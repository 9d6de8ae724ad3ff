/*
 * Drives a level with the tutorial recorder switched on, checks which moves of a winning run land
 * in the level's record, then loads that record into a fresh level to see the guide arrows follow
 * it. When a test uses two levels, the second depends on the first: the moves list is captured
 * inside the first host and injected through the build callback of the next. The release test sets
 * the build type before installation and expects no recorder binding, no guide button, an inactive
 * arrow panel and the skip transition.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Managers.LevelCompletedManager;
using Game.Managers.PuzzleManager;
using Game.Managers.ResourceManager;
using Game.Managers.SpellManager;
using Game.Managers.TaskManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TutorialRecordManager;
using Game.FSMCustom;
using Game.Managers.VersionManager;
using Game.Tests.Support;
using Game.UI.RecArrows;
using Game.UI.SpellBar;
using Game.UI.Windows.WinWindow;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Game.Tests.Tutorial
{
    public class TutorialRecorderTests
    {
        /// <summary>
        /// Looks a pile up by object name; Single throws if no pile or more than one carries it, so
        /// a renamed pile fails here rather than at a later tap.
        /// </summary>
        private static GameObject Pile(string name) => TutorialKit.Piles().Single(p => p.name == name);

        /// <summary>
        /// Searched anew on every use, so it always refers to the arrow manager of whichever level
        /// is currently loaded.
        /// </summary>
        private static Transform Arrows => Object.FindObjectOfType<TutorialRecArrowManager>().transform;

        /// <summary>
        /// An empty path reads the CanvasGroup alpha of the arrow root itself; any other path names
        /// a child below it, such as "FirstRecArrow".
        /// </summary>
        private static float Alpha(string path) => (path == "" ? Arrows : Arrows.Find(path)).GetComponent<CanvasGroup>().alpha;

        [Fact]
        public void AThreeStarRun_IsRecordedForItsLevel_AndTheNextPlayPointsOutThoseMovesWithArrows()
        {
            // Declared outside both using blocks so the record made in the first level can be
            // handed to the second after the first host is disposed.
            List<ObjectRec> moves;
            using (var level = new LevelHost(build: TutorialKit.AtLevel(1, wayPoints =>
            {
                TutorialKit.RecordedLevel(wayPoints);
                // Recording is switched on inside the build callback, before Start, so moves from
                // the very beginning of the level are captured.
                TutorialKit.Recorder.IsRecording = true;
            })))
            {
                level.Start();
                var wood = level.Resolve<ResourceManager>();
                level.Tap(Pile("NearPile"));
                // Waiting for wood to reach 5 lets NearPile's work finish before FarPile is
                // ordered, which keeps the recorded order fixed.
                Assert.True(level.RunUntil(() => wood.GetResourceCount(EResourceType.Wood) == 5, 60 * 10));
                level.Tap(Pile("FarPile"));
                Assert.True(level.RunUntil(() => level.IsShown<WinWindow>(), 60 * 20));
                // Single also asserts the recorder holds exactly one record, the one for level 1.
                moves = TutorialKit.Recorder.TutorialRecs.Single()._RecsList;
                // Position is cast to Vector2, so only x and y are compared. The puzzle part heads
                // the list, ahead of the two pile taps.
                Assert.Equal(new[] {("PuzzlePart(Clone)", ERecordType.Puzzle, new Vector2(2, 1)), ("NearPile", ERecordType.Task, new Vector2(4, -0.5f)), ("FarPile", ERecordType.Task, new Vector2(6, -0.5f))},
                    moves.Select(m => (m.Object, m.RecordType, (Vector2) m.Position)));
            }

            using (var level = new LevelHost(build: TutorialKit.AtLevel(1, wayPoints =>
            {
                TutorialKit.RecordedLevel(wayPoints);
                // The captured list replaces whatever record RecordedLevel set up, so this level
                // replays the first run's moves.
                TutorialKit.Recorder.TutorialRecs.Single()._RecsList = moves;
            })))
            {
                var saves = level.Resolve<ISaveManager>();
                // The puzzle is marked as collected for the active profile before Start, and the
                // arrows are then expected to begin at NearPile rather than at the recorded puzzle
                // move.
                level.Resolve<PuzzleManager>().CollectPuzzleOnLevel(1, saves.GetActiveStorageReference().DisplayName);
                level.Start();
                // With the guide off, the whole arrow panel stays at alpha 0.
                Assert.Equal(0, Alpha(""));

                // Clicking the Off child of the guide button switches the guide on; the 30 frames
                // that follow, with a condition that never holds, only let the display settle.
                Program.Click(GameObject.Find("GuideButton(Clone)/Off"));
                level.RunUntil(() => false, 30);
                Assert.Equal(1, Alpha(""));
                // Both arrows are fully visible: the first stands on the next move, the second on
                // the one after it.
                Assert.Equal((1f, 1f), (Alpha("FirstRecArrow"), Alpha("SecondRecArrow")));
                Assert.Equal(Pile("NearPile").transform.position, Arrows.Find("FirstRecArrow").position);
                Assert.Equal(Pile("FarPile").transform.position, Arrows.Find("SecondRecArrow").position);
                level.Tap(Pile("NearPile"));
                // After NearPile is tapped, the first arrow moves on to FarPile within 300 frames.
                Assert.True(level.RunUntil(() => Arrows.Find("FirstRecArrow").position == Pile("FarPile").transform.position, 60 * 5));
                // No move follows FarPile, so the second arrow fades to 0.
                Assert.Equal(0, Alpha("SecondRecArrow"));
            }
        }

        [Fact]
        public void InAReleaseBuild_NoRecorderIsInstalled_TheGuideButtonAndTheArrowsAreGone_AndTheGuideTutorialIsSkipped()
        {
            // GameManager boots only the editions it knows (SE, CE, PE, ST, All), so the level scene alone is given the release build.
            using var level = new LevelHost(build: TutorialKit.BeforeInstall(container => container.Resolve<VersionManagerInstaller.GameVersion>().BuildType = VersionManagerInstaller.GameBuildType.Release,
                TutorialKit.With(TutorialKit.RecordedLevel, fsm =>
            {
                // Wait passes to Check on ON_GAME_STARTED; Check then takes GUIDE_TUTORIAL or
                // SKIP_GUIDE_TUTORIAL depending on the build.
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Check");
                fsm.AddState("Check", new GuideCheckGameVersionFSMProvider()).AddTransition("GUIDE_TUTORIAL", "Guide").AddTransition("SKIP_GUIDE_TUTORIAL", "Skip");
                fsm.AddState("Guide");
                fsm.AddState("Skip");
            })));
            level.Start();
            // Two frames are enough to leave Wait and run Check.
            level.RunUntil(() => false, 2);

            Assert.Equal("Skip", TutorialKit.Step);
            Assert.False(level.Scene.HasBinding<TutorialRecordManager>());
            Assert.Null(Object.FindObjectOfType<LevelRecButton>());
            // The search includes inactive children because the panel is expected to be
            // deactivated, and FindObjectOfType would miss it then; Single asserts there is
            // exactly one.
            var arrows = SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<TutorialRecArrowManager>(true)).Single();
            Assert.False(arrows.gameObject.activeSelf);
        }

        [Fact]
        public void WhileRecording_ACancelledOrderIsDropped_ACastSpellIsAMove_AndARunBelowThreeStarsLeavesTheRecordAsItWas()
        {
            List<ObjectRec> moves;
            using (var level = Recording())
            {
                level.Tap(Pile("NearPile"));
                level.RunUntil(() => false, 30);
                level.Tap(Pile("NearPile"));
                // The second tap on the same pile cancels the order, so no task targets it; that
                // cancelled pair does not appear in the record.
                Assert.Null(level.Resolve<TaskManager>().GetTaskForTarget(Pile("NearPile").GetComponent<ITaskTarget>()));
                // This third tap is the NearPile order that ends up in the record.
                level.Tap(Pile("NearPile"));
                UISpellButton spell = level.Resolve<UISpellBar>().GetSpellButton(ESpellType.Acceleration);
                // The spell only becomes castable after a while, so its button is polled for up to
                // 1500 frames.
                Assert.True(level.RunUntil(() => spell.IsAviability(), 60 * 25));
                Program.Click(spell.Button.gameObject);
                Assert.True(level.RunUntil(() => level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Wood) == 5, 60 * 10));
                level.Tap(Pile("FarPile"));
                Assert.True(level.RunUntil(() => level.IsShown<WinWindow>(), 60 * 20));
                moves = TutorialKit.Recorder.TutorialRecs.Single()._RecsList;
                // Only name and type are compared here; the cast spell shows up as a Bonus move
                // named after its type.
                Assert.Equal(new[] {("NearPile", ERecordType.Task), ("PuzzlePart(Clone)", ERecordType.Puzzle), ("Acceleration", ERecordType.Bonus), ("FarPile", ERecordType.Task)},
                    moves.Select(m => (m.Object, m.RecordType)));
            }

            // The second level starts with the four-move record from the first run already in
            // place.
            using (var level = Recording(moves))
            {
                var stars = 0;
                // The star count is taken from the LevelCompletedSignal fired when the level ends.
                level.Resolve<SignalBus>().Subscribe<LevelCompletedSignal>(s => stars = s.Stars);
                // Well past the gold time (what is left on the map at the end flies back into the clock): fewer stars.
                level.RunUntil(() => false, 60 * 85);
                level.Tap(Pile("NearPile"));
                Assert.True(level.RunUntil(() => level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Wood) == 5, 60 * 10));
                level.Tap(Pile("FarPile"));
                Assert.True(level.RunUntil(() => level.IsShown<WinWindow>(), 60 * 20));
                // Two stars is below three, so the record must stay as it was.
                Assert.Equal(2, stars);
                // Assert.Same requires the very same list instance, so the recorder neither
                // replaced nor rebuilt it during the slower run.
                Assert.Same(moves, TutorialKit.Recorder.TutorialRecs.Single()._RecsList);
                Assert.Equal(4, moves.Count);
            }
        }

        // Level 1 of the recorded level with recording on, started; the level's record holds the moves given.
        private static LevelHost Recording(List<ObjectRec> moves = null)
        {
            // Builds with the RecordSettings level settings. With moves null, the record stays as
            // RecordedLevel created it.
            var level = new LevelHost("LevelSettings/RecordSettings", TutorialKit.AtLevel(1, wayPoints =>
            {
                TutorialKit.RecordedLevel(wayPoints);
                TutorialKit.Recorder.IsRecording = true;
                if (moves != null) TutorialKit.Recorder.TutorialRecs.Single()._RecsList = moves;
            }));
            // The host is started before it is returned, so callers can tap at once; the caller
            // owns the host and disposes it through using.
            level.Start();
            return level;
        }
    }
}
