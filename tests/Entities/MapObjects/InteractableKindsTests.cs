/*
 * Exercises map interactables end to end: each test builds its own small level from prefabs placed
 * around a hub, drives it with taps, orders, drop tasks or bonus signals, and steps it frame by
 * frame with RunUntil. RunUntil stops when its condition comes true or its frame budget, at 60
 * frames a second, runs out, and returns which happened, so Assert.False on it checks that
 * something has not happened yet. Assertions then read back state indices, resource counts, canvas
 * bars and Spine animation tracks.
 */
using System.Linq;
using Game.Entities.CustomComponents;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Entities.Interactable.States;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.PathFinding;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
using Game.UI.GameCanvas;
using Game.UI.TapableBar;
using Game.UI.Windows;
using Game.UI.Windows.PauseWindow;
using Spine.Unity;
using UnityEngine;
using Xunit;
using Zenject;
using static Game.Tests.Entities.MapObjects.MapObjectLevel;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.MapObjects
{
    /// <summary>Interactables: map objects that take taps, drops, presses or trades in their own way, and the animators they carry.</summary>
    public class InteractableKindsTests
    {
        [Fact]
        public void ARockForTaps_MovesOnlyIfTapsFillItsBarWhileAWorkerPushesIt_ElseItWaitsForAnotherOrder()
        {
            using var level = Playing(Hub(("Level/TapRock", "Rock", -3, -1)));
            var log = Record(level);
            var rock = Find<ManyInteractController>("Rock");
            // The cast assumes the rock's state at index 0 is a ManyInteractState; the same
            // reference serves both rounds below.
            var state = (ManyInteractState) rock.GetCurrentState();
            // Bars are looked up afresh on each call, and GetComponentsInChildren skips inactive
            // objects, so a hidden bar counts as gone too.
            TapableBar[] Bars() => level.Resolve<UIGameCanvas>().transform.Find("TapableBar").GetComponentsInChildren<TapableBar>();

            // One tap orders the worker; untapped, its bar drains empty, and when the worker is done the rock is as it was.
            level.Tap(state.gameObject);
            Assert.True(level.RunUntil(() => state.IsStarted, 60 * 3));
            Assert.Single(Bars());
            // Waiting on the log entry rather than a fixed frame count lets the walk and push take
            // however long they need.
            Assert.True(level.RunUntil(() => log.Contains("removed Rock"), 60 * 4));
            // Index 0 with IsStarted false means the unfilled push reset the state instead of
            // advancing it.
            Assert.Equal((0, false), (rock.GetCurrentStateIndex(), state.IsStarted));
            Assert.Empty(Bars());

            // The next tap orders it again; four more taps while the worker pushes fill the bar (past 4 units), and the rock moves once the worker is done.
            log.Clear();
            level.Tap(state.gameObject);
            Assert.True(level.RunUntil(() => state.IsStarted, 60 * 3));
            for (var i = 0; i < 4; i++)
                level.Tap(state.gameObject);
            // A full bar reads exactly 1, so the four extra taps reached the threshold before the
            // worker finished.
            Assert.Equal(1, Bars().Single().Fill.fillAmount);
            Assert.True(level.RunUntil(() => log.Contains("removed Rock"), 60 * 4));
            Assert.Equal(1, rock.GetCurrentStateIndex());
        }

        [Fact]
        public void AFishingTrader_HasATradeLessToGive_WhenTheHammerPaysForATradeOfItsFood_WhileItsFishJumpsAndItsNameplateSwingsNowAndThen()
        {
            using var level = Playing(Hub(("Level/FishingTrader", "Fisher", -3, -1), ("Level/Trader", "Trader", -3, -2.5f)));
            var resources = level.Resolve<ResourceManager>();
            var fisher = Find<TraderStateController>("Fisher");
            var swings = 0;
            fisher.transform.Find("Nameplate").GetComponent<SkeletonAnimation>().AnimationState.Complete += _ => swings++;

            // Food is sampled after the gold is pushed, so the wait below measures only the
            // trade's gain of 2.
            resources.Push(Stack(EResourceType.Gold, 1));
            var food = resources.GetResourceCount(EResourceType.Food);
            Assert.True(Order(level, "Fisher"));
            Assert.True(level.RunUntil(() => resources.GetResourceCount(EResourceType.Food) == food + 2, 60 * 3));
            // CountTrading is the trades still left; the fisher has 2 after this one, so the
            // hammer's effect below shows as a drop to 1.
            Assert.Equal(2, fisher.CountTrading);
            // The hammer on the other trader, whose trade costs food: that trade is done, and the fisher keeps one trade fewer.
            level.Resolve<SignalBus>().Fire(new StartBonusSignal {BonusType = BonusType.MultifunctionalHammer});
            level.Tap(GameObject.Find("Trader"));
            // The fisher's count falls though the tap was on the other trader, whose own count
            // also falls from 2 to 1.
            Assert.True(level.RunUntil(() => fisher.CountTrading == 1, 60 * 3));
            Assert.Equal(1, Find<TraderStateController>("Trader").CountTrading);

            // Every 2 to 4 s the pond's ripples give way to a fish for its one-second jump; the nameplate swings twice every 3 s after its last swing.
            var (ripples, fish) = (fisher.transform.Find("Pond/Ripples").gameObject, fisher.transform.Find("Pond/Fish").gameObject);
            // 5 s covers the longest 4 s gap between jumps.
            Assert.True(level.RunUntil(() => fish.activeSelf, 60 * 5));
            Assert.False(ripples.activeSelf);
            // 61 frames are the one-second jump plus a frame of slack.
            Assert.True(level.RunUntil(() => !fish.activeSelf, 61));
            Assert.True(ripples.activeSelf);
            // Reset here so only swings after the jump count; 6 s covers two 3 s cycles.
            swings = 0;
            Assert.True(level.RunUntil(() => swings == 2, 60 * 6));
        }

        [Fact]
        public void AToothyPlant_KeepsChomping_WhileAWindowPausesTheGame()
        {
            using var level = Playing(Hub(("Level/ToothyPlant", "Plant", -3, -1)));
            // The current entry on track 0 is captured once, and its TrackTime is read again after
            // the pause.
            var chomp = GameObject.Find("Plant").GetComponentInChildren<SkeletonAnimation>().AnimationState.GetCurrent(0);

            // The pause comes from showing the window, not from setting GamePaused directly.
            level.Resolve<WindowManager>().Show<PauseWindow>();
            Assert.True(level.Resolve<GamePauseManager>().IsPaused());
            var time = chomp.TrackTime;
            level.RunUntil(() => false, 30);
            // 30 frames at 60 a second add 0.5 s of track time, so the chomp runs at full speed
            // despite the pause.
            Assert.Equal(time + 0.5f, chomp.TrackTime, 3);
        }

        [Fact]
        public void AMushroomOnTheMap_HopsIntoPlace_AndATapPicksUpTheFoodItHolds()
        {
            // The pile offers wood, so no deadlock hands any over.
            using var level = new LevelHost(build: Hub(("Level/Mushroom", "Mushroom", -3, -1), ("Level/WoodPile", "Pile", -3, -2.5f)));
            var cap = GameObject.Find("Mushroom").transform.Find("Cap");
            // The hop is checked before level.Start() is called: the cap rises above 0.29 within 5
            // frames, then settles at zero within 15.
            Assert.True(level.RunUntil(() => cap.localPosition.y > 0.29f, 5));
            Assert.True(level.RunUntil(() => cap.localPosition == Vector3.zero, 15));
            level.Start();

            var food = level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Food);
            level.Tap(cap.gameObject);
            // The food is credited during the tap itself, before any frame is stepped.
            Assert.Equal(food + 1, level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Food));
            // One frame is stepped before the check, so the mushroom may still exist right after
            // the tap.
            level.RunUntil(() => false, 1);
            Assert.Null(GameObject.Find("Mushroom"));
        }

        [Fact]
        public void ABrokenCart_ShinesWhileItsWoodIsThere_OnceItComes_AndAgainAfterItsIdleTime()
        {
            // The pile offers wood, so no deadlock hands any over.
            using var level = Playing(Hub(("Level/BrokenCart", "Cart", -3, -1), ("Level/WoodPile", "Pile", -3, -2.5f)));
            var resources = level.Resolve<ResourceManager>();
            var shine = Find<ForwardItemAnimator>("Cart").Animation.AnimationState;
            var shines = 0;
            // Without the wood the level starts with, the shine is held still.
            resources.Pop(Stack(EResourceType.Wood, resources.GetResourceCount(EResourceType.Wood)));
            level.RunUntil(() => false, 60);
            // Counting starts only after a 60-frame settle, so a shine already under way is not
            // counted.
            shine.Complete += _ => shines++;
            level.RunUntil(() => false, 60 * 4);
            // A TimeScale of 0 is how the shine is held still.
            Assert.Equal((0, 0f), (shines, shine.GetCurrent(0).TimeScale));

            resources.Push(Stack(EResourceType.Wood, 2));
            // The TimeScale changes within the Push call, with no frame stepped.
            Assert.Equal(1.1f, shine.GetCurrent(0).TimeScale);
            Assert.True(level.RunUntil(() => shines == 1, 60));
            // After one pass the shine is held again until its idle time ends.
            Assert.Equal(0f, shine.GetCurrent(0).TimeScale);
            Assert.True(level.RunUntil(() => shines == 2, 60 * 5));
            resources.Pop(Stack(EResourceType.Wood, 2));
            level.RunUntil(() => false, 60 * 5);
            // With the wood gone again, no shine in 5 s leaves the count at 2.
            Assert.Equal(2, shines);
        }

        [Fact]
        public void AWorkerDroppedOnAGoldMine_DigsThereForItsTime_AndCarriesAGoldHome_AsOftenAsItIsDropped()
        {
            using var level = Playing(Hub(("Level/GoldMine", "Mine", -3, -1)));
            var log = Record(level);
            var mine = Find<DroppableStateController>("Mine");
            // Single() relies on this hub level having exactly one worker.
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().Single();
            var resources = level.Resolve<ResourceManager>();

            // As a drag and drop ends over the mine.
            foreach (var gold in new[] {1, 2})
            {
                Assert.True(level.Resolve<TaskManager>().TryPushDropTask(mine, worker));
                Assert.True(level.RunUntil(() => log.Contains("Running Mine"), 60 * 3));
                // The frame on which the log first shows Running marks the start of the dig.
                var start = Time.frameCount;
                Assert.True(level.RunUntil(() => log.Contains("Finished Mine"), 60 * 3));
                // 119 to 122 frames is about 2 s at 60 frames a second, with slack for the frame
                // on which each log entry is seen.
                Assert.InRange(Time.frameCount - start, 119, 122);
                // Gold goes from 0 to 1, then to 2, so each drop adds exactly one.
                Assert.True(level.RunUntil(() => resources.GetResourceCount(EResourceType.Gold) == gold, 60 * 3));
                Assert.True(level.RunUntil(() => worker.GetWorkerState() != EWorkerState.Busy, 60 * 3));
                // Clearing the log makes the next round wait for its own Running and Finished
                // entries.
                log.Clear();
            }
        }

        [Fact]
        public void AWorkerDroppedInAHidingPlace_OpensTheFlowerOnItsWayPoint_AndStaysHiddenThereUntilTheFruitIsPicked()
        {
            using var level = Playing(WithTwoWorkers(wayPoints =>
            {
                Hub(("Level/FruitFlower", "Flower", -3, -1))(wayPoints);
                var hidingPlace = LevelHost.Place("Level/HidingPlace", -3.6f, -1.5f);
                hidingPlace.name = "Hiding place";
                // The hiding place is hooked to the way point at child index 2, which the flower
                // opens on.
                wayPoints.GetChild(2).GetComponent<WayPoint>().ConnectedGameObjects = new[] {hidingPlace};
            }));
            var flower = Find<SelectStateController>("Flower");
            var hidingPlace = Find<DroppableStateController>("Hiding place");
            // The first worker in the Free state is picked from the two.
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().First(w => w.GetWorkerState() == EWorkerState.Free);
            var resources = level.Resolve<ResourceManager>();
            // The worker counts as hidden only while every one of its sprites is disabled.
            bool Seen() => worker.GetGameObject().GetComponentsInChildren<SpriteRenderer>().Any(r => r.enabled);

            // As a drag and drop ends over it: the worker slides in, and 2 s later the flower opens.
            Assert.True(level.Resolve<TaskManager>().TryPushDropTask(hidingPlace, worker));
            // 4 s covers the slide in plus the 2 s before the flower opens.
            Assert.True(level.RunUntil(() => flower.GetCurrentStateIndex() == 1, 60 * 4));
            Assert.False(Seen());
            // While the worker hides there, the hiding place takes no other worker.
            Assert.False(hidingPlace.IsInteractable());
            var food = resources.GetResourceCount(EResourceType.Food);
            Assert.True(Order(level, "Flower"));
            // The order moves the flower to index 2 at once, without stepping frames.
            Assert.Equal(2, flower.GetCurrentStateIndex());
            Assert.True(level.RunUntil(() => worker.GetWorkerState() != EWorkerState.Busy, 60 * 3));
            Assert.True(level.RunUntil(() => resources.GetResourceCount(EResourceType.Food) == food + 2, 60 * 3));
            // Regrown after 3 s, the flower is closed again and the hiding place takes a worker.
            Assert.True(level.RunUntil(() => flower.GetCurrentStateIndex() == 0, 60 * 4));
            Assert.True(hidingPlace.IsInteractable());
        }
    }
}
