/*
 * Tests the tutorial FSM actions that change play: TutorialModeToggle holding back pause,
 * cancelling and bonuses; InputBlockToggle, CancelToggle and ToggleUIElements; activating hidden
 * objects and interactable piles around analytics steps; and ResetObjectProvider on a geyser. Each
 * test builds a small level with TutorialKit, drives it by taps or mouse clicks and frames, and
 * reads the FSM's current step through TutorialKit.Step.
 */
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.FSMCustom;
using HutongGames.PlayMaker;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
using Game.UI.CooldownBar;
using Game.UI.BonusDisplay;
using Game.UI.PauseButton;
using Game.UI.Windows.PauseWindow;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Tutorial
{
    public class TutorialActionTests
    {
        /// <summary>
        /// Returns true once the target has a task: CheckTaskNotDuplicated reports false when a
        /// task already exists, so its negation means the tap ordered it.
        /// </summary>
        private static bool Ordered(LevelHost level, GameObject target) => !level.Resolve<TaskManager>().CheckTaskNotDuplicated(target.GetComponent<ITaskTarget>());

        private static bool PauseOpens(LevelHost level)
        {
            // Clicks the Button under the pause control as a player would, and reports whether the
            // pause window opened.
            Program.Click(level.Resolve<UIGamePauseButton>().GetComponentInChildren<Button>().gameObject);
            return level.IsShown<PauseWindow>();
        }

        [Fact]
        public void TutorialMode_HoldsBackPauseCancelAndTheHammer_UntilTheHouseIsPaidFor_ThenGivesThemBack()
        {
            // The hammer's unlock level: its slot starts hidden for the tutorial to reveal.
            using var level = new LevelHost("LevelSettings/ResourcesSettings", TutorialKit.AtLevel(5, TutorialKit.With(LevelHost.SmallLevel, fsm =>
            {
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Lock");
                fsm.AddState("Lock", new TutorialModeToggle {Toggle = true, AllowBonuses = false, AllowCancel = false, AllowPause = false}).AddTransition("FINISHED", "Gather");
                // FindObjectOfType finds the WorkerBuilding already placed by the level builder:
                // the house whose cost this step waits to see gathered.
                fsm.AddState("Gather", new WaitResourcesForObject {GameObject = Object.FindObjectOfType<WorkerBuilding>().gameObject}).AddTransition("FINISHED", "Free");
                fsm.AddState("Free", new TutorialModeToggle {Toggle = false, AllowBonuses = false, AllowCancel = false}).AddTransition("FINISHED", "Done");
                fsm.AddState("Done");
            })));
            level.Start();
            // Two frames take the FSM through Wait and Lock into Gather.
            level.RunUntil(() => false, 2);
            GameObject hammer = level.Resolve<UIBonusDisplay>().GetBonusSlot(BonusType.MultifunctionalHammer).gameObject;
            GameObject[] piles = TutorialKit.Piles();
            var wood = level.Resolve<ResourceManager>();

            Assert.Equal("Gather", TutorialKit.Step);
            Assert.False(PauseOpens(level));
            Assert.False(hammer.activeSelf);
            level.Tap(piles[0]);
            level.RunUntil(() => false, 30);
            // A second tap on an ordered pile cancels it when cancelling is allowed; with
            // cancelling held back, the order stays.
            level.Tap(piles[0]);
            Assert.True(Ordered(level, piles[0]));
            Assert.True(level.RunUntil(() => wood.GetResourceCount(EResourceType.Wood) == 8, 60 * 10));
            // Eight wood is still short of what the step waits for, so it keeps waiting until the
            // second pile is gathered.
            Assert.Equal("Gather", TutorialKit.Step);
            level.Tap(piles[1]);
            Assert.True(level.RunUntil(() => TutorialKit.Step == "Done", 60 * 10));

            Assert.True(hammer.activeSelf);
            GameObject house = Object.FindObjectOfType<WorkerBuilding>().gameObject;
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().Single();
            Assert.True(level.RunUntil(() => worker.GetWorkerState() == EWorkerState.InBuilding, 60 * 10));
            // 15 wood, with the 2 the deadlock handler hands over once the last pile is gathered.
            level.Tap(house);
            // Tapping the house spends 10 of the 15 wood, leaving 5. The second tap cancels that
            // order, now that tutorial mode is off, and refunds it back to 15.
            Assert.Equal(5, wood.GetResourceCount(EResourceType.Wood));
            level.RunUntil(() => false, 30);
            level.Tap(house);
            Assert.Equal(15, wood.GetResourceCount(EResourceType.Wood));
            Assert.True(PauseOpens(level));
        }

        [Fact]
        public void InputAndCancelToggles_HoldBackMapClicksAndCancelling_AndTheUIToggle_HidesTheCooldownBarsTillItShowsThemAgain()
        {
            using var level = new MouseLevel(TutorialKit.With(wayPoints =>
            {
                LevelHost.SmallLevel(wayPoints);
                LevelHost.Place("Level/Fire", -3, 0.5f);
            }, fsm =>
            {
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Lock");
                fsm.AddState("Lock", new InputBlockToggle {Toggle = true}, new ToggleUIElements {ToggleCooldownBars = false}).AddTransition("FINISHED", "Look");
                fsm.AddState("Look").AddTransition("NEXT", "Unlock");
                fsm.AddState("Unlock", new InputBlockToggle {Toggle = false}, new CancelToggle {Toggle = false}).AddTransition("FINISHED", "Order");
                fsm.AddState("Order").AddTransition("NEXT", "Free");
                fsm.AddState("Free", new CancelToggle {Toggle = true}, new ToggleUIElements {ToggleCooldownBars = true}).AddTransition("FINISHED", "Done");
                fsm.AddState("Done");
            }));
            var tutorial = Object.FindObjectOfType<PlayMakerFSM>();
            GameObject pile = TutorialKit.Piles()[0];
            var tasks = level.Resolve<TaskManager>();
            level.Frames(2);
            Assert.Equal("Look", TutorialKit.Step);
            // FindObjectsOfType returns only active objects, so this shows that no cooldown bar is
            // active while the UI toggle hides them.
            Assert.Empty(Object.FindObjectsOfType<CooldownBar>());

            level.Click(pile.transform.position);
            Assert.Null(tasks.GetTaskForTarget(pile.GetComponent<ITaskTarget>()));
            tutorial.SendEvent("NEXT");
            level.Frames(2);
            level.Click(pile.transform.position);
            Assert.NotNull(tasks.GetTaskForTarget(pile.GetComponent<ITaskTarget>()));
            level.Frames(30);
            level.Click(pile.transform.position);
            // The Unlock step also switched cancelling off, so a second click on the ordered pile
            // leaves its task running.
            Assert.NotEqual(ETaskStatus.Cancelled, tasks.GetTaskForTarget(pile.GetComponent<ITaskTarget>()).GetStatus());

            tutorial.SendEvent("NEXT");
            level.Frames(2);
            Assert.Equal("Done", TutorialKit.Step);
            Assert.Single(Object.FindObjectsOfType<CooldownBar>());
            level.Click(pile.transform.position);
            // With cancelling back, the click cancels the task; a task removed outright instead of
            // marked cancelled also passes, through the ?? fallback.
            Assert.Equal(ETaskStatus.Cancelled, tasks.GetTaskForTarget(pile.GetComponent<ITaskTarget>())?.GetStatus() ?? ETaskStatus.Cancelled);
        }

        [Fact]
        public void WorldSteps_ShowHiddenObjects_AndTakeAPileOutOfPlayUntilATapOnItIsWanted_BetweenTheTutorialsAnalyticsSteps()
        {
            // Both objects are filled inside the level builder and captured here, so the FSM
            // actions and the asserts reach the same two hidden objects.
            GameObject sign = null, mark = null;
            using var level = new LevelHost(build: TutorialKit.With(wayPoints =>
            {
                LevelHost.SmallLevel(wayPoints);
                (sign, mark) = (new GameObject("Sign"), new GameObject("Mark"));
                sign.SetActive(false);
                mark.SetActive(false);
            }, fsm =>
            {
                GameObject pile = TutorialKit.Piles()[0];
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Begin");
                fsm.AddState("Begin", new SendTutorialAnalyticsEvent {TutorialId = "level_1_piles", StepIndex = 0, EventType = new FsmEnum("", SendTutorialAnalyticsEvent.eEventType.TutorialStart)})
                    .AddTransition("FINISHED", "Show");
                // The array puts a string between the two objects, and both objects are still
                // expected to end up active. Flag false on the pile takes it out of play, so taps
                // order nothing until the Tap step activates it again.
                fsm.AddState("Show", new FSMActivateMultipleGameObjects {Targets = new FsmArray {Values = new object[] {sign, "no object", mark}}},
                    new ActivateInteractableObject {TargetObject = pile, Flag = false}).AddTransition("FINISHED", "Look");
                fsm.AddState("Look").AddTransition("NEXT", "Tap");
                fsm.AddState("Tap", new ActivateInteractableObject {TargetObject = pile}).AddTransition("FINISHED", "End");
                fsm.AddState("End", new SendTutorialAnalyticsEvent {TutorialId = "level_1_piles", StepIndex = 1, EventType = new FsmEnum("", SendTutorialAnalyticsEvent.eEventType.TutorialFinished)})
                    .AddTransition("FINISHED", "Done");
                fsm.AddState("Done");
            }));
            level.Start();
            level.RunUntil(() => false, 2);
            // This is the same pile the FSM builder took from TutorialKit.Piles.
            GameObject first = TutorialKit.Piles()[0];
            Assert.Equal("Look", TutorialKit.Step);
            Assert.True(sign.activeSelf && mark.activeSelf);

            level.Tap(first);
            Assert.False(Ordered(level, first));
            Object.FindObjectOfType<PlayMakerFSM>().SendEvent("NEXT");
            level.RunUntil(() => false, 2);
            Assert.Equal("Done", TutorialKit.Step);
            level.Tap(first);
            Assert.True(Ordered(level, first));
        }

        [Fact]
        public void AResetStep_SendsTheCloudRestingInItsGeyserOutAtOnce()
        {
            using var level = new MouseLevel(TutorialKit.With(wayPoints =>
            {
                // The geyser at (-3,0) and a dry field at (-1.5,-3), each at an end of the way.
                TutorialKit.LeftOfTheDoor(wayPoints, -2.5f);
                LevelHost.Place("Level/Geyser", -3, 0);
                LevelHost.Place("Level/DryField", -1.5f, -3);
            }, fsm =>
            {
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Rest");
                // Rest has no action and only waits for NEXT, so the reset runs at a moment the
                // test chooses.
                fsm.AddState("Rest").AddTransition("NEXT", "Hurry");
                fsm.AddState("Hurry", new ResetObjectProvider {TargetGameObject = Object.FindObjectOfType<Geyser>().gameObject}).AddTransition("FINISHED", "Done");
                fsm.AddState("Done");
            }));
            var geyser = Object.FindObjectOfType<Geyser>();
            var workers = level.Resolve<WorkerManager>();
            level.Click(geyser.transform.position);
            // Clicking the geyser brings out a Cloud worker; clicking the field then sends it off,
            // and the geyser reaches state index 2, the resting state that the reset step is
            // tested against.
            Assert.True(level.RunUntil(() => workers.GetAllWorkers().Any(w => w.GetWorkerType() == EWorkerType.Cloud), 60 * 10));
            level.Click(new Vector3(-1.5f, -3, 0));
            Assert.True(level.RunUntil(() => geyser.GetCurrentStateIndex() == 2, 60 * 10));

            Object.FindObjectOfType<PlayMakerFSM>().SendEvent("NEXT");

            Assert.True(level.RunUntil(() => geyser.GetCurrentStateIndex() == 1, 5));
            Assert.Equal("Done", TutorialKit.Step);
        }
    }
}
