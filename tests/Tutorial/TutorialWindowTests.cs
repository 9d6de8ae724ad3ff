/*
 * Builds small levels with a custom tutorial state machine and checks what the tutorial window
 * shows and which input ends each step. Step kinds covered are target tap, goal, worker, two
 * targets, guide, resource hint, spell, time bar, apple tap and drag. States chain through
 * FINISHED transitions, and TutorialKit.Step names the current state, so each test follows the
 * sequence to its last state. Input arrives as object taps, mouse clicks at world positions, a
 * drag, UI clicks and an attached gamepad. Dev-mode and difficulty settings are applied before
 * Start so that the steps see them when they open.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Interactable;
using Game.FSMCustom;
using Game.Entities.Enums;
using Game.Helpers.DevModeManager;
using Game.Managers.GameManager;
using Game.Managers.GoalManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.ResourceManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.SpellManager;
using Game.Managers.WorkerManager;
using Game.Managers.TaskManager;
using Game.Tests.Entities.Input;
using Game.Tests.Entities.MapObjects;
using Game.Systems.ControlSettings;
using Game.Tests.Support;
using Game.Tests.Utils;
using Game.UI.ResourceDisplay;
using Game.UI.SpellBar;
using Game.UI.Windows;
using Game.UI.Windows.TutorialWindow;
using Game.UI.Windows.WinWindow;
using InControl;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static Game.UI.Windows.TutorialWindow.ArrowTutorial;
using static Game.UI.Windows.TutorialWindow.TutorialWindow;

namespace Game.Tests.Tutorial
{
    public class TutorialWindowTests
    {
        /// <summary>
        /// Re-reads the pile list on every call; the pile at index 0 is the one the target steps
        /// point at.
        /// </summary>
        private static GameObject FirstPile() => TutorialKit.Piles()[0];

        [Fact]
        public void ATargetStep_PagesItsText_PointsAtThePile_AndClosesOnTheTapThatOrdersItsWork()
        {
            // Wait hands over to the first step on ON_GAME_STARTED, so the window is open as soon
            // as Start returns.
            using var level = new LevelHost(build: TutorialKit.With(LevelHost.SmallLevel, fsm =>
            {
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Pile");
                fsm.AddState("Pile", new TutorialFSMProvider {TargetGameObject = FirstPile(), Enum = EState.TargetClick, FSMMessage = "tutorial.pile", Arrow = EArrowType.DownRight})
                    .AddTransition("FINISHED", "Done");
                fsm.AddState("Done");
            }));
            level.Start();
            // The window already shows on its first page right after Start.
            Assert.True(level.IsShown<TutorialWindow>());
            var window = level.Resolve<WindowManager>().GetWindow<TutorialWindow>().transform;
            Text text = window.Find("TextContent").GetComponent<Text>();
            Assert.Equal("Wood lies in piles.", text.text);
            GameObject pile = FirstPile();

            // Clicking the text mask turns to the next page, and only then are the hole and the
            // arrow shown.
            Program.Click(window.Find("TextContent/Mask").gameObject);
            Assert.Equal("Tap the pile!", text.text);
            Assert.True(window.Find("Hole").gameObject.activeSelf);
            // The DownRight arrow type shows up here as the Arrow2 child under Arrow.
            Assert.True(window.Find("Arrow/Arrow2").gameObject.activeSelf);
            level.Tap(pile);

            // The tap closes the window at once, while the state machine needs up to five frames
            // to reach Done.
            Assert.False(level.IsShown<TutorialWindow>());
            Assert.True(level.RunUntil(() => TutorialKit.Step == "Done", 5));
            // CheckTaskNotDuplicated returning false shows that a task for the pile now exists, so
            // the closing tap also ordered its work.
            Assert.False(level.Resolve<TaskManager>().CheckTaskNotDuplicated(pile.GetComponent<ITaskTarget>()));
        }

        [Fact]
        public void WithTheMouse_NoClickCountsWhileTheTextPages_ThenOnlyTheTargetTakesOne_AndTheStepLiftsTheFilter()
        {
            // No Start call follows, because the window already shows once MouseLevel is built.
            using var level = new MouseLevel(TutorialKit.With(LevelHost.SmallLevel, fsm =>
            {
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Pile");
                fsm.AddState("Pile", new TutorialFSMProvider {TargetGameObject = FirstPile(), Enum = EState.TargetClick, FSMMessage = "tutorial.pile"})
                    .AddTransition("FINISHED", "Done");
                fsm.AddState("Done");
            }));
            // Renaming the piles lets the InputDownSignal log tell the two apart by root name.
            GameObject first = TutorialKit.Piles()[0], second = TutorialKit.Piles()[1];
            (first.name, second.name) = ("NearPile", "FarPile");
            var downs = new List<string>();
            // Each down signal logs the root name of the object hit, or "nothing" when no object
            // is attached.
            level.Resolve<SignalBus>().Subscribe<InputDownSignal>(s => downs.Add(s.GameObject == null ? "nothing" : s.GameObject.transform.root.name));
            var windows = level.Resolve<WindowManager>();
            Transform window = windows.GetWindow<TutorialWindow>().transform;
            Assert.True(windows.GetWindow<TutorialWindow>().IsShowing());

            level.Click(first.transform.position);
            // While the text is still paging, a click on the target itself raises no down signal
            // at all.
            Assert.Empty(downs);
            Program.Click(window.Find("TextContent/Mask").gameObject);
            level.Click(second.transform.position);
            // Once the page has turned, a click on a non-target pile is still reported without its
            // object, and the window stays open.
            Assert.Equal(new[] {"nothing"}, downs);
            Assert.True(windows.GetWindow<TutorialWindow>().IsShowing());
            // Only a click on the target pile closes the step, and it does so immediately.
            level.Click(first.transform.position);

            Assert.False(windows.GetWindow<TutorialWindow>().IsShowing());
            Assert.Equal("Done", TutorialKit.Step);
            Assert.False(level.Resolve<TaskManager>().CheckTaskNotDuplicated(first.GetComponent<ITaskTarget>()));
            level.Click(second.transform.position);
            // With the step finished, the filter is lifted, and both piles now come through by
            // name.
            Assert.Equal(new[] {"nothing", "NearPile", "FarPile"}, downs);
        }

        [Fact]
        public void GoalWorkerAndTwoTargetSteps_PointAtAGoalObject_TheWorker_AndBothTargets_EachClosingOnItsOwnTrigger()
        {
            // A mill on the map: the worker takes taps only where there is somewhere to drop it.
            using var level = new LevelHost("LevelSettings/GoalsSettings", TutorialKit.With(DragDropTests.WithMill, fsm =>
            {
                // Both piles get the goal tag "pile" before the states are built.
                foreach (GameObject pile in TutorialKit.Piles()) pile.GetComponent<ForwardStateController>().GoalTag = "pile";
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Goal");
                // The Down arrow type shows as Arrow/Arrow1 when this goal step opens.
                fsm.AddState("Goal", new TutorialGoalFSMProvider {TargetGameObject = FirstPile(), Enum = EState.Goal, FSMMessage = "tutorial.goal", Arrow = EArrowType.Down})
                    .AddTransition("FINISHED", "Worker");
                // The Up arrow type shows as Arrow/Arrow5.
                fsm.AddState("Worker", new TutorialWorkerFSMProvider {WorkerType = EWorkerType.Worker, FSMMessage = "tutorial.worker", Arrow = EArrowType.Up})
                    .AddTransition("FINISHED", "Both");
                // Two targets: the worker house and the second pile, with the GoalAnyClick mode.
                fsm.AddState("Both", new TutorialTwoTargetFSMProvider {OneTargetGameObject = GameObject.Find("WorkerHouse(Clone)"), TwoTargetGameObject = TutorialKit.Piles()[1], Enum = EState.GoalAnyClick, FSMMessage = "tutorial.worker"})
                    .AddTransition("FINISHED", "Done");
                fsm.AddState("Done");
            }));
            var highlights = 0;
            // Counts HighlightGoalsSignal fires; exactly one is expected by the time the goal step
            // ends.
            level.Resolve<SignalBus>().Subscribe<HighlightGoalsSignal>(() => highlights++);
            level.Start();
            Transform window = level.Resolve<WindowManager>().GetWindow<TutorialWindow>().transform;
            Assert.True(level.IsShown<TutorialWindow>());
            Assert.True(window.Find("Arrow/Arrow1").gameObject.activeSelf);
            // Exactly one TutorialStroke sits in the window during the goal step.
            Assert.Single(window.GetComponentsInChildren<TutorialStroke>());

            level.Tap(TutorialKit.Piles()[1]);
            // A tap on the other pile does not end the goal step; only the first pile does.
            Assert.Equal("Goal", TutorialKit.Step);
            level.Tap(FirstPile());
            Assert.True(level.RunUntil(() => TutorialKit.Step == "Worker", 5));
            Assert.Equal(1, highlights);
            Assert.True(level.IsShown<TutorialWindow>());
            Assert.True(window.Find("Arrow/Arrow5").gameObject.activeSelf);
            // The root-level Arrow2 is off during the worker step and is used only by the
            // two-target step.
            Assert.False(window.Find("Arrow2").gameObject.activeSelf);
            GameObject worker = level.Resolve<WorkerManager>().GetWorker(EWorkerType.Worker).GetGameObject();

            ((TestInputManager) level.Resolve<IInputManager>()).Click(0f, worker.transform.position + Vector3.up * 0.4f);
            // The click lands 0.4 above the worker's position through the test input manager, and
            // it ends the worker step.
            Assert.True(level.RunUntil(() => TutorialKit.Step == "Both", 5));
            Assert.True(window.Find("Arrow/Arrow2").gameObject.activeSelf);
            // The two-target step shows one arrow under Arrow and one under Arrow2, one per
            // target.
            Assert.True(window.Find("Arrow2/Arrow2").gameObject.activeSelf);
            level.RunUntil(() => false, 30);
            // After a 30-frame pause, a tap on the worker ends the two-target step.
            level.Tap(worker);

            Assert.True(level.RunUntil(() => TutorialKit.Step == "Done", 5));
            Assert.False(level.IsShown<TutorialWindow>());
        }

        [Fact]
        public void TheGuideSteps_OfANonReleaseBuild_PointAtTheGuideButton_ThenAtTheRecordedMoveArrowWithTheButtonLocked()
        {
            // With RecordedLevel in the default build, Check takes GUIDE_TUTORIAL, so the Skip
            // state is never reached.
            using var level = new LevelHost(build: TutorialKit.With(TutorialKit.RecordedLevel, fsm =>
            {
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Check");
                fsm.AddState("Check", new GuideCheckGameVersionFSMProvider()).AddTransition("GUIDE_TUTORIAL", "Guide").AddTransition("SKIP_GUIDE_TUTORIAL", "Skip");
                fsm.AddState("Guide", new TutorialGuideFSMProvider {FSMMessage = "tutorial.worker"}).AddTransition("FINISHED", "Arrow");
                fsm.AddState("Arrow", new TutorialGuideFSMProvider {FSMMessage = "tutorial.worker", ShowArrow = true, LockGuideButton = true}).AddTransition("FINISHED", "Done");
                fsm.AddState("Skip");
                fsm.AddState("Done");
            }));
            level.Start();
            // Two frames are enough to pass through Wait and Check into Guide.
            level.RunUntil(() => false, 2);
            Transform window = level.Resolve<WindowManager>().GetWindow<TutorialWindow>().transform;
            Button guide = Object.FindObjectOfType<LevelRecButton>().GetButton();
            Assert.Equal("Guide", TutorialKit.Step);
            Assert.True(level.IsShown<TutorialWindow>());
            // Arrow4 is the arrow used to point at the guide button.
            Assert.True(window.Find("Arrow/Arrow4").gameObject.activeSelf);

            // Clicking the guide button ends the first guide step; the second step shows the
            // recorded-move arrow and locks the button.
            Program.Click(guide.gameObject);
            level.RunUntil(() => false, 2);
            Assert.Equal("Arrow", TutorialKit.Step);
            Assert.True(level.IsShown<TutorialWindow>());
            // While the arrow step is open, the guide button cannot be clicked.
            Assert.False(Object.FindObjectOfType<LevelRecButton>().GetButton().interactable);
            // The step closes on a tap on the recorded-move arrow.
            level.Tap(Object.FindObjectOfType<RecArrowAnimation>().gameObject);

            Assert.True(level.RunUntil(() => TutorialKit.Step == "Done", 5));
            Assert.False(level.IsShown<TutorialWindow>());
            // The button is interactable again once the arrow step has closed.
            Assert.True(Object.FindObjectOfType<LevelRecButton>().GetButton().interactable);
        }

        [Fact]
        public void AResourceStep_FlashesTheSlotOfWhatTheTargetNeeds_AndASpellStepWaitsUntilTheSpellCanBeCast_ThenClosesOnTheCast()
        {
            using var level = new LevelHost("LevelSettings/GameplaySettings", TutorialKit.With(LevelHost.SmallLevel, fsm =>
            {
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Wood");
                // The resource step targets the worker building and flashes the slot of the
                // resource it needs, here wood.
                fsm.AddState("Wood", new TutorialHintAndResourceFSMProvider {TargetGameObject = Object.FindObjectOfType<WorkerBuilding>().gameObject, FSMMessage = "tutorial.goal"})
                    .AddTransition("FINISHED", "Spell");
                fsm.AddState("Spell", new TutorialSpellFSMProvider {TargetSpell = ESpellType.Acceleration, FSMMessage = "tutorial.worker"}).AddTransition("FINISHED", "Done");
                fsm.AddState("Done");
            }));
            level.Start();
            Transform window = level.Resolve<WindowManager>().GetWindow<TutorialWindow>().transform;
            // Ten frames give the flash time to start, so the slot colour has moved off white.
            level.RunUntil(() => false, 10);
            Assert.True(level.IsShown<TutorialWindow>());
            Image slot = level.Resolve<UIResourceDisplay>().GetResourceIcon(EResourceType.Wood).GetComponent<Image>();
            Assert.NotEqual(Color.white, slot.color);
            Assert.True(window.Find("Arrow2/Arrow2").gameObject.activeSelf);

            // A tap on the building ends the resource step and restores the slot to plain white.
            level.Tap(Object.FindObjectOfType<WorkerBuilding>().gameObject);
            Assert.True(level.RunUntil(() => TutorialKit.Step == "Spell", 5));
            Assert.Equal(Color.white, slot.color);
            // The spell step keeps the window closed until the spell can be cast.
            Assert.False(level.IsShown<TutorialWindow>());
            UISpellButton spell = level.Resolve<UISpellBar>().GetSpellButton(ESpellType.Acceleration);
            // The window opens within 1500 frames, at the point where the spell button reports it
            // is available.
            Assert.True(level.RunUntil(() => level.IsShown<TutorialWindow>(), 60 * 25));
            Assert.True(spell.IsAviability());
            // Arrow3 points at the spell button.
            Assert.True(window.Find("Arrow/Arrow3").gameObject.activeSelf);
            Program.Click(spell.Button.gameObject);

            // The cast closes the window at once; the state then reaches Done within five frames.
            Assert.False(level.IsShown<TutorialWindow>());
            Assert.True(level.RunUntil(() => TutorialKit.Step == "Done", 5));
        }

        [Fact]
        public void ATimeBarStep_IgnoresTheTapThatOpensIt_ARelaxProfileGetsTheEasyText_AndWinningClosesTheOpenStep_SoTheWinWindowTakesTheGamepad()
        {
            using var level = new LevelHost(build: TutorialKit.With(LevelHost.SmallLevel, fsm =>
            {
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Bar");
                fsm.AddState("Bar", new TutorialFSMProvider {Enum = EState.TimeBar, FSMMessage = "tutorial.goal"}).AddTransition("FINISHED", "Easy");
                fsm.AddState("Easy", new TutorialFSMProvider {TargetGameObject = FirstPile(), Enum = EState.TargetClick, FSMMessage = "tutorial.pile", HaveEasyDiffcultyText = true})
                    .AddTransition("FINISHED", "After");
                fsm.AddState("After");
            }));
            // Relax is set on the active profile before Start, so the Easy step picks its
            // easy-difficulty text.
            level.Resolve<ISaveManager>().GetActiveStorage().SetGameDifficulty(EGameDifficulty.Relax);
            level.Start();
            Transform window = level.Resolve<WindowManager>().GetWindow<TutorialWindow>().transform;
            // The time bar is a child of the tutorial window itself.
            TutorialTimebar bar = window.GetComponentInChildren<TutorialTimebar>();
            Assert.True(level.IsShown<TutorialWindow>());
            Assert.NotNull(bar);

            level.Tap(FirstPile());
            // A tap on the same frame the step opens is ignored, so the window stays open.
            Assert.True(level.IsShown<TutorialWindow>());
            level.RunUntil(() => false, 20);
            // After 20 frames, the next tap ends the time-bar step.
            level.Tap(FirstPile());
            Assert.True(level.RunUntil(() => TutorialKit.Step == "Easy", 5));
            // The bar is hidden once the target step replaces it.
            Assert.False(bar.gameObject.activeSelf);
            Assert.Equal("Tap the pile when you are ready.", window.Find("TextContent").GetComponent<Text>().text);

            // The dev-mode Win command sets Victory straight away and closes the open tutorial
            // step without any tap, which moves the machine on to After.
            level.Resolve<SignalBus>().Fire(new DevModeCommandSignal {Command = DevModeCommandSignal.ECommand.Win});
            Assert.Equal(GameState.Victory, level.State);
            Assert.False(level.IsShown<TutorialWindow>());
            Assert.True(level.RunUntil(() => TutorialKit.Step == "After", 5));
            // The win window takes the gamepad (switched on in the settings) only as the one open window.
            Assert.True(level.RunUntil(() => level.IsShown<WinWindow>(), 600));
            // With gamepad control switched on, a newly attached device is given two frames to
            // register before Action1 is pressed.
            level.Resolve<ControllSettings>().Gamepad = true;
            var gamepad = new InputDevice();
            InControl.InputManager.AttachDevice(gamepad);
            level.RunUntil(() => false, 2);
            gamepad.Press(InputControlType.Action1);
            // Action1 closes the win window within ten frames.
            Assert.True(level.RunUntil(() => !level.IsShown<WinWindow>(), 10));
        }

        [Fact]
        public void WithTutorialsSwitchedOffInDevMode_EachStepClosesItself_AndTheTutorialRunsThroughWithoutATap()
        {
            using var level = new LevelHost(build: TutorialKit.With(wayPoints =>
            {
                // The dev-mode switcher is enabled on its installer before the level is built.
                PackServer.Installer<DevModeManagerInstaller>().ShowDevModeSwitcher = true;
                LevelHost.SmallLevel(wayPoints);
            }, fsm =>
            {
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Pile");
                fsm.AddState("Pile", new TutorialFSMProvider {TargetGameObject = FirstPile(), Enum = EState.TargetClick, FSMMessage = "tutorial.pile"}).AddTransition("FINISHED", "Bar");
                fsm.AddState("Bar", new TutorialFSMProvider {Enum = EState.TimeBar, FSMMessage = "tutorial.goal"}).AddTransition("FINISHED", "Done");
                fsm.AddState("Done");
            }));
            // F11 is held for one frame; afterwards, tutorials and hints are reported as disabled.
            UnityEngine.Input.PressKey(KeyCode.F11);
            level.RunUntil(() => false, 1);
            UnityEngine.Input.ReleaseKey(KeyCode.F11);
            Assert.True(level.Resolve<DevModeManager>().IsTutorsAndHintsDisabled());

            // Start comes after the switch, so each step finds tutorials already off.
            level.Start();

            // Both the target step and the time-bar step close themselves within ten frames, with
            // no tap at all.
            Assert.True(level.RunUntil(() => TutorialKit.Step == "Done", 10));
            Assert.False(level.IsShown<TutorialWindow>());
        }

        [Fact]
        public void ATapStep_WaitsForTheFirstAppleToFall_PointsAtIt_AndClosesOnTheTapThatPicksItUp()
        {
            // The tutorial starts before the tree, which drops its first apple as it starts. The pile offers the wood the house
            // lacks, so no deadlock hands it over (which would meet the level's wood goal).
            using var level = new LevelHost(build: wayPoints =>
            {
                // With returns a build callback that is invoked at once, so the tree and its way
                // point can be added after the tutorial is built.
                TutorialKit.With(MapObjectLevel.Hub(("Level/WoodPile", "Pile", -3, -1)), fsm =>
                {
                    fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Apple");
                    fsm.AddState("Apple", new TutorialTapFSMProvider {FSMMessage = "tutorial.apple"}).AddTransition("FINISHED", "Done");
                    fsm.AddState("Done");
                })(wayPoints);
                // Adds a way point at the tree's spot, passing the WayPoint of the second child of
                // wayPoints.
                LevelHost.Point(wayPoints, -1.5f, -2.5f, wayPoints.GetChild(1).GetComponent<Game.Managers.PathFinding.WayPoint>());
                LevelHost.Place("Level/AppleTree", -1.5f, -2.5f);
            });
            level.Start();
            var food = level.Resolve<ResourceManager>();
            // The food count is read before any apple is picked up, as the baseline for the final
            // check.
            int before = food.GetResourceCount(EResourceType.Food);
            Assert.Equal("Apple", TutorialKit.Step);
            // The tap step stays closed until an apple exists.
            Assert.False(level.IsShown<TutorialWindow>());

            Assert.True(level.RunUntil(() => level.IsShown<TutorialWindow>(), 60 * 5));
            // The fallen apple is the only ResourceTap in the scene.
            GameObject apple = Object.FindObjectOfType<ResourceTap>().gameObject;
            Assert.Equal("An apple fell: tap it!", level.Resolve<WindowManager>().GetWindow<TutorialWindow>().transform.Find("TextContent").GetComponent<Text>().text);
            level.Tap(apple);

            Assert.True(level.RunUntil(() => TutorialKit.Step == "Done", 5));
            Assert.False(level.IsShown<TutorialWindow>());
            // Picking up the one apple adds exactly 2 food to the baseline.
            Assert.Equal(before + 2, food.GetResourceCount(EResourceType.Food));
        }

        [Fact]
        public void ADragStep_PointsFromTheDroppableWorkerToItsMill_AndClosesOnceTheWorkerIsIn()
        {
            using var level = new MouseLevel(TutorialKit.With(wayPoints =>
            {
                // A mill for droppable workers at one end of the way, their house above the other.
                TutorialKit.LeftOfTheDoor(wayPoints, -3.5f);
                // The mill and the house sit at (-3, -1) and (-1.5, -2.5).
                LevelHost.Place("Level/DroppableWorkerMill", -3, -1);
                LevelHost.Place("Level/DroppableWorkerHouse", -1.5f, -2.5f);
            }, fsm =>
            {
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Drag");
                // The drop target is the mill's DroppableStateController, which the arrows connect
                // to the worker.
                fsm.AddState("Drag", new TutorialDragAndDropFSMProvider {DropTargetGameObject = Object.FindObjectOfType<DroppableStateController>().gameObject, FSMMessage = "tutorial.worker"})
                    .AddTransition("FINISHED", "Done");
                fsm.AddState("Done");
            }));
            var windows = level.Resolve<WindowManager>();
            Transform window = windows.GetWindow<TutorialWindow>().transform;
            var mill = Object.FindObjectOfType<DroppableStateController>();
            // The window counts as opened in WindowManager even before any input.
            Assert.True(windows.OpenedWindows.Contains(windows.GetWindow<TutorialWindow>()));
            Assert.True(window.Find("Arrow/Arrow2").gameObject.activeSelf);
            // One arrow points at the worker and one at the mill.
            Assert.True(window.Find("Arrow2/Arrow2").gameObject.activeSelf);

            // The step holds input back for half a second.
            level.Frames(30);
            // The drag starts 0.7 below the house at (-1.5, -3.2) and ends 0.2 right of the mill
            // at (-2.8, -1).
            level.Drag(new Vector3(-1.5f, -3.2f, 0), new Vector3(-2.8f, -1, 0));

            // The step waits until the mill holds one worker, within 180 frames, before it
            // finishes.
            Assert.True(level.RunUntil(() => mill.GetCurrentWorkerCount() == 1, 60 * 3));
            Assert.True(level.RunUntil(() => TutorialKit.Step == "Done", 5));
            // Once Done is reached, the window is no longer showing.
            Assert.False(windows.GetWindow<TutorialWindow>().IsShowing());
        }
    }
}
