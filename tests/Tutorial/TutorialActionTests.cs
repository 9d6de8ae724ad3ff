using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.FSMCustom;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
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
        private static bool Ordered(LevelHost level, GameObject target) => !level.Resolve<TaskManager>().CheckTaskNotDuplicated(target.GetComponent<ITaskTarget>());

        private static bool PauseOpens(LevelHost level)
        {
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
                fsm.AddState("Gather", new WaitResourcesForObject {GameObject = Object.FindObjectOfType<WorkerBuilding>().gameObject}).AddTransition("FINISHED", "Free");
                fsm.AddState("Free", new TutorialModeToggle {Toggle = false, AllowBonuses = false, AllowCancel = false}).AddTransition("FINISHED", "Done");
                fsm.AddState("Done");
            })));
            TutorialKit.Start(level);
            level.RunUntil(() => false, 2);
            GameObject hammer = level.Resolve<UIBonusDisplay>().GetBonusSlot(BonusType.MultifunctionalHammer).gameObject;
            GameObject[] piles = TutorialKit.Piles();
            var wood = level.Resolve<ResourceManager>();

            Assert.Equal("Gather", TutorialKit.Step);
            Assert.False(PauseOpens(level));
            Assert.False(hammer.activeSelf);
            level.Tap(piles[0]);
            level.RunUntil(() => false, 30);
            level.Tap(piles[0]);
            Assert.True(Ordered(level, piles[0]));
            Assert.True(level.RunUntil(() => wood.GetResourceCount(EResourceType.Wood) == 8, 60 * 10));
            Assert.Equal("Gather", TutorialKit.Step);
            level.Tap(piles[1]);
            Assert.True(level.RunUntil(() => TutorialKit.Step == "Done", 60 * 10));

            Assert.True(hammer.activeSelf);
            GameObject house = Object.FindObjectOfType<WorkerBuilding>().gameObject;
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().Single();
            Assert.True(level.RunUntil(() => worker.GetWorkerState() == EWorkerState.InBuilding, 60 * 10));
            level.Tap(house);
            Assert.Equal(3, wood.GetResourceCount(EResourceType.Wood));
            level.RunUntil(() => false, 30);
            level.Tap(house);
            Assert.Equal(13, wood.GetResourceCount(EResourceType.Wood));
            Assert.True(PauseOpens(level));
        }
    }
}
