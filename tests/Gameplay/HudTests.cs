/*
 * Tests the game canvas during play: the time bar and stars, the resource and goal counters, order
 * markers, the error flash and hint of an order short of wood, hover hints, counter tooltips and
 * the progress bars over working objects. Each test starts the goals level through Playing and
 * finds HUD parts by path under the canvas. It then taps, fires signals on the level's SignalBus
 * or calls pointer handlers directly, and steps the level with RunUntil to watch them change.
 */
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Entities.Interactable.States;
using Game.Entities.Settings;
using Game.Managers.GoalManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.ResourceManager;
using Game.Managers.TimeManager;
using Game.Tests.Level;
using Game.Tests.Support;
using Game.UI.CooldownBar.Signals;
using Game.UI.DroppableBar.Signals;
using Game.UI.GameCanvas;
using Game.UI.GoalDisplay;
using Game.UI.Hint;
using Game.UI.ProducingBar.Signals;
using Game.UI.ResourceDisplay;
using Game.UI.RestoreableBar.Signals;
using Game.UI.RoundBar.Signals;
using Game.UI.TapableBar.Signals;
using Game.UI.TaskMarker;
using Game.UI.WorkerProducingBar.Signals;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests.Gameplay
{
    public class HudTests
    {
        // GoalsSettings: 120 s (138 on the default difficulty), gold lost at 60 s of play; goals: clear 2 piles, ring 2 bells, 10 wood.
        private static LevelHost Playing() => LevelHost.Playing("LevelSettings/GoalsSettings", GoalTests.TaggedPiles);

        private static Transform Canvas(LevelHost level) => level.Resolve<UIGameCanvas>().transform;

        /// <summary>
        /// Single throws unless the slot has exactly one text named Count.
        /// </summary>
        private static string Count(Component slot) => slot.GetComponentsInChildren<Text>().Single(t => t.name == "Count").text;

        [Fact]
        public void TheHud_FollowsThePlay_TimeAndStars_ResourceCounters_Goals_AndOrderMarkers()
        {
            using var level = Playing();
            var canvas = Canvas(level);
            var time = level.Resolve<TimeManager>();
            var resources = canvas.GetComponentsInChildren<UIResourceDisplaySlot>();
            var goals = canvas.GetComponentsInChildren<UIGoalDisplaySlot>();
            Assert.Equal(new[] {EResourceType.Food, EResourceType.Wood}, resources.Select(s => s.GetResourceType()));
            // Starting counts are 5 food and 0 wood.
            Assert.Equal(new[] {"5", "0"}, resources.Select(Count));
            // Goal counters: 2 piles and 2 bells still to go, and 0 of the wood goal collected.
            Assert.Equal(new[] {"2", "2", "0"}, goals.Select(Count));
            var bar = canvas.Find("VerticalScalarCanvas/Safe/TimeDisplay/ProgressBar").GetComponent<Image>();
            var gold = canvas.Find("VerticalScalarCanvas/Safe/TimeDisplay/GoldStar");

            // An order puts a marker over its target until the work starts.
            var pile = LevelHost.Piles()[0];
            level.Tap(pile.gameObject);
            var marker = canvas.root.GetComponentsInChildren<TaskMarker>().Single();
            Assert.Equal(pile.transform.position.x, marker.transform.position.x);
            // The marker is hidden rather than removed once the work starts, so the same object
            // can still be checked.
            Assert.True(level.RunUntil(() => !marker.gameObject.activeSelf, 60 * 5));
            // A goal event with the string bell counts as one bell rung.
            level.Resolve<SignalBus>().Fire(new GoalEventSignal {String = "bell"});
            Assert.True(level.RunUntil(() => Count(resources[1]) == "5", 60 * 5));
            // One cleared pile and one rung bell take those goals down to 1, and the 5 wood
            // gathered count toward the wood goal.
            Assert.Equal(new[] {"1", "1", "5"}, goals.Select(Count));

            // Gold is lost at 60 s of play, so the stars drop to two within 60 * 80 steps.
            Assert.True(level.RunUntil(() => time.GetStars() == EStar.TwoStars, 60 * 80));
            // The bar's fill is the share of time left, rest over full, matched to one decimal
            // place.
            Assert.Equal((float) time.GetRestTime() / time.GetFullTime(), bar.fillAmount, 1);
            // The gold star bounces, then goes out.
            Assert.True(level.RunUntil(() => gold.Find("Disable").gameObject.activeSelf, 30));
            Assert.False(gold.Find("Enable").gameObject.activeSelf);
        }

        [Fact]
        public void AnOrderShortOfWood_FlashesTheScreenAndItsCounterRed_AndShowsAHintForASecond_HoveringAPileShowsWhatItGives_AndHoldingACounterItsTooltip()
        {
            using var level = Playing();
            var canvas = Canvas(level);
            var flash = canvas.Find("ErrorSignal").GetComponent<Image>();
            var wood = canvas.GetComponentsInChildren<UIResourceDisplaySlot>().Single(s => s.GetResourceType() == EResourceType.Wood);
            var arrow = wood.transform.Find("Arrow").GetComponent<Image>();
            var hints = canvas.Find("Hints");

            level.Tap(Object.FindObjectOfType<WorkerBuilding>().gameObject);
            // After 9 steps the flash is red with an alpha between 0.05 and 0.2, the wood
            // counter's arrow is on, and one hint is shown.
            level.RunUntil(() => false, 9);
            Assert.InRange(flash.color.a, 0.05f, 0.2f);
            Assert.Equal((1f, 0f), (flash.color.r, flash.color.g));
            Assert.True(arrow.enabled);
            Assert.Single(hints.GetComponentsInChildren<UIHint>());
            // The flash and the arrow go within 60 steps, and the hint within 60 more.
            Assert.True(level.RunUntil(() => flash.color.a == 0 && !arrow.enabled, 60));
            Assert.True(level.RunUntil(() => hints.GetComponentsInChildren<UIHint>().Length == 0, 60));

            // Hovering a wood pile shows what it gives; moving off it takes the hint away.
            var pile = LevelHost.Piles()[0];
            var bus = level.Resolve<SignalBus>();
            // Hover and leave are driven by firing InputOverSignal and InputOutSignal with the
            // pile as their object.
            bus.Fire(new InputOverSignal {GameObject = pile.gameObject});
            Assert.True(hints.GetComponentsInChildren<UIHint>().Single().GetHintType().HasFlag(UIHint.UIHintType.Give));
            bus.Fire(new InputOutSignal {GameObject = pile.gameObject});
            Assert.True(level.RunUntil(() => hints.GetComponentsInChildren<UIHint>().Length == 0, 60));

            // Held for half a second, a counter shows its tooltip; let go, it hides.
            var tooltip = canvas.Find("Tooltip/Panel");
            // The pointer handlers are called directly, each with a new PointerEventData on the
            // current EventSystem.
            wood.OnPointerEnter(new PointerEventData(EventSystem.current));
            // 20 steps fall short of the half second, so the tooltip is still hidden; it must show
            // within the next 20.
            level.RunUntil(() => false, 20);
            Assert.False(tooltip.gameObject.activeSelf);
            Assert.True(level.RunUntil(() => tooltip.gameObject.activeSelf, 20));
            Assert.Equal("Wood: workers gather it from piles.", tooltip.GetComponentInChildren<Text>().text);
            wood.OnPointerExit(new PointerEventData(EventSystem.current));
            Assert.True(level.RunUntil(() => !tooltip.gameObject.activeSelf, 30));
        }

        [Fact]
        public void ProgressBars_AppearOverTheirObject_FillWithTheTimeOfItsWork_AndGoWhenItStops()
        {
            using var level = Playing();
            var bus = level.Resolve<SignalBus>();
            var canvas = Canvas(level);
            // The first state under a ForwardStateController is the source for the bars whose
            // signals take any state.
            var state = Object.FindObjectsOfType<BaseState>().First(s => s.GetComponentInParent<ForwardStateController>() != null);
            T Add<T>() where T : BaseState
            {
                // Each added state sits on a new GameObject with default ProgressBarSettings, so
                // its bar has settings to read.
                var added = new GameObject(typeof(T).Name).AddComponent<T>();
                added.ProgressBarSettings = new ProgressBarSettings();
                return added;
            }
            var restoreable = Add<RestoreableState>();
            var cooldown = Add<CooldownState>();
            var tap = Add<ResourceTapProviderState>();
            // What the map objects' states fire while they work: 2 s of work at normal speed.
            var bars = new (string Name, object Start, object Stop)[]
            {
                ("ProducingBar", new ProducingStartSignal {State = state, Value = 2, Speed = 1}, new ProducingStopSignal {State = state}),
                ("WorkerProducingBar", new WorkerProducingStartSignal {State = state, Value = 2, Speed = 1}, new WorkerProducingStopSignal {State = state}),
                ("DroppableBar", new DroppableProducingStartSignal {State = state, Value = 2, Speed = 1, WorkerCount = 1}, new DroppableProducingStopSignal {State = state}),
                ("RestoreableBar", new RestoreableStartRestoreSignal {RestoreableState = restoreable, CurrentValue = 2, MaxValue = 2, Multiplier = 1}, new RestoreableStopRestoreSignal {RestoreableState = restoreable}),
                ("RoundBar", new RestoreableTapStartSignal {ResourceTapProviderState = tap, Value = 2, Speed = 1}, new RestoreableTapStopSignal {ResourceTapProviderState = tap}),
                ("CooldownBar", new CooldownStartSignal {State = cooldown, Time = 2, MaxTime = 2}, new CooldownStopSignal {State = cooldown}),
                // A many-taps object shows the share of its taps done.
                ("TapableBar", new TapableBarStartedSignal {ManyInteractState = state, Value = 0.5f}, new TapableBarStopedSignal {ManyInteractState = state}),
            };
            // Each pass fires the start, steps 60, checks the fill, fires the stop and checks that
            // the pool is empty before the next bar.
            foreach (var (name, start, stop) in bars)
            {
                var pool = canvas.Find(name);
                bus.Fire(start);
                // Single: each start shows exactly one image named Fill in that bar's own pool.
                var bar = pool.GetComponentsInChildren<Image>().Single(i => i.name == "Fill");
                level.RunUntil(() => false, 60);
                // 60 steps into 2 s of work leave the fill near 0.5, and the tapable bar is
                // started at 0.5; the bar's name and its fill form the failure message.
                Assert.True(bar.fillAmount > 0.4f && bar.fillAmount < 0.6f, name + " " + bar.fillAmount);
                bus.Fire(stop);
                // After the stop the pool holds no active image, so the bar is gone.
                Assert.Empty(pool.GetComponentsInChildren<Image>());
            }
        }
    }
}
