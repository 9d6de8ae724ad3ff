/*
 * Tests mouse input on map objects through MouseLevel: hover, press and click signals, the order a
 * click gives, and each way input can be held back. The blocks are a filter, a delay, a UI block,
 * the input toggle and a pointer over UI. Record turns every input signal into a log line in
 * firing order, and the tests compare that log with the sequence they expect. The last test checks
 * that a press between a worker and a pile picks up the worker.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Interactable;
using Game.Managers.InputManager;
using Game.Managers.TaskManager.Signals;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Zenject;

namespace Game.Tests.Entities.Input
{
    /// <summary>Mouse: hover, press and click on map objects found by 2D casts, and what keeps them from input.</summary>
    public class MouseInputTests
    {
        /// <summary>
        /// A UI element that always reports itself as showing, used to block input while it is
        /// registered.
        /// </summary>
        private sealed class Panel : IUIElement
        {
            public bool IsShowing() => true;
        }

        private static List<string> Record(MouseLevel level)
        {
            var log = new List<string>();
            var bus = level.Resolve<SignalBus>();
            // A signal with no object is logged as "nothing", so a click that hits nothing still
            // shows up as "down nothing".
            string Name(GameObject go) => go == null ? "nothing" : go.name;
            bus.Subscribe<InputOverSignal>(s => log.Add("over " + Name(s.GameObject)));
            bus.Subscribe<InputOutSignal>(s => log.Add("out " + Name(s.GameObject)));
            bus.Subscribe<InputPreDownSignal>(s => log.Add("pre-down " + Name(s.GameObject)));
            bus.Subscribe<InputPreUpSignal>(s => log.Add("pre-up " + Name(s.GameObject)));
            bus.Subscribe<InputDownSignal>(s => log.Add("down " + Name(s.GameObject)));
            bus.Subscribe<InputUpSignal>(s => log.Add("up " + Name(s.GameObject)));
            bus.Subscribe<TaskCreatedSignal>(s => log.Add("order " + s.Task.GetTarget().GetGameObject().name));
            return log;
        }

        /// <summary>The small level with its piles named Pile0 and Pile1 from the house out, and the house named House.</summary>
        internal static void Named(Transform wayPoints)
        {
            LevelHost.SmallLevel(wayPoints);
            // Select with an index numbers the piles in the order Piles returns them.
            foreach (var pile in LevelHost.Piles().Select((p, i) => (p, i))) pile.p.name = "Pile" + pile.i;
            Object.FindObjectOfType<WorkerBuilding>().name = "House";
        }

        [Fact]
        public void Hover_Press_AndClick_OnAMapObject_GiveItsSignals_AndAClickGivesAnOrder()
        {
            using var level = new MouseLevel(Named);
            var log = Record(level);
            var pile = GameObject.Find("Pile0").transform.position;

            // Moving onto the pile logs "over Pile0", and moving to empty ground at (2, 2) logs
            // "out Pile0".
            level.Point(pile);
            level.Point(new Vector3(2, 2, 0));
            // Beside the pile's 1x1 box, within the 0.5 circle of the second cast.
            level.Point(pile + new Vector3(0.8f, 0, 0));
            // The expected log puts pre-down at the press. The down and up signals come after
            // pre-up and after the order that the click gives.
            level.Press();
            level.Release();

            Assert.Equal(new[] {"over Pile0", "out Pile0", "over Pile0", "pre-down Pile0", "pre-up Pile0", "order Pile0", "down Pile0", "up Pile0"}, log);
        }

        [Fact]
        public void Filters_Delays_UIBlocks_TheInputToggle_AndThePointerOverUI_KeepClicksFromMapObjects()
        {
            using var level = new MouseLevel(Named);
            var log = Record(level);
            var bus = level.Resolve<SignalBus>();
            var pile = GameObject.Find("Pile0").transform.position;
            // Only orders and down signals count here, because those show whether a click reached
            // a map object.
            List<string> Orders() => log.Where(l => l.StartsWith("order") || l.StartsWith("down")).ToList();

            // With a filter that lists only the house, a click on the pile reaches no object.
            // Firing the signal again with null removes the filter.
            bus.Fire(new InputFilterSignal {GameObjects = new[] {GameObject.Find("House")}});
            level.Click(pile);
            Assert.Equal(new[] {"down nothing"}, Orders());
            bus.Fire(new InputFilterSignal {GameObjects = null});
            log.Clear();

            // During the 0.5 s delay the click logs nothing at all. The 30 frames let the delay
            // run out before the next check.
            bus.Fire(new InputDelaySignal {Timeout = 0.5f});
            level.Click(pile);
            Assert.Empty(Orders());
            level.Frames(30);

            var panel = new Panel();
            // While the panel blocks input, a click does nothing. Unblocking needs the same
            // element.
            bus.Fire(new InputUIBlockedSignal {Element = panel});
            level.Click(pile);
            Assert.Empty(Orders());
            bus.Fire(new InputUIUnblockedSignal {Element = panel});

            // With the toggle set to true, the click is seen but reaches no object. Setting it to
            // false restores input.
            bus.Fire(new InputToggleSignal {Toggle = true});
            level.Click(pile);
            Assert.Equal(new[] {"down nothing"}, Orders());
            bus.Fire(new InputToggleSignal {Toggle = false});
            log.Clear();

            // A pointer over a UI object keeps the click from map objects in the same way.
            EventSystem.current.SetPointerOverGameObject(new GameObject("Button"));
            level.Click(pile);
            Assert.Equal(new[] {"down nothing"}, Orders());
            EventSystem.current.SetPointerOverGameObject(null);
            log.Clear();

            // With every block lifted, the same click gives an order and a down on the pile again,
            // which shows each block was undone.
            level.Click(pile);
            Assert.Equal(new[] {"order Pile0", "down Pile0"}, Orders());
        }

        [Fact]
        public void APressBesideAWorkerStandingByAMapObject_PicksUpTheWorker()
        {
            // The mill makes workers draggable, and the pile placed beside the worker puts two map
            // objects close to the press point.
            using var level = new MouseLevel(wayPoints =>
            {
                Game.Tests.Entities.Input.DragDropTests.WithMill(wayPoints);
                LevelHost.Place("Level/WoodPile", 0.9f, -1.2f).name = "Pile";
            });
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().Single();
            var dragged = 0;
            level.Resolve<SignalBus>().Subscribe<Game.Entities.Worker.Signals.WorkerDragedSignal>(() => dragged++);
            var log = Record(level);

            // Between the worker's box (x -0.3..0.3, y -1..-0.2) and the pile's (x 0.4..1.4, y -1.7..-0.7), touching neither.
            level.Point(new Vector3(0.35f, -1.05f, 0));
            level.Press();
            level.Frames(2);

            // The first pre-down names the worker, not the pile, and one drag starts.
            Assert.Equal("pre-down Worker0", log.First(l => l.StartsWith("pre-down")));
            Assert.Equal(1, dragged);
            // After 2 frames the held worker counts as Busy.
            Assert.Equal(Game.Entities.Enums.EWorkerState.Busy, worker.GetWorkerState());
            // Releases the mouse so the held drag ends before the level is disposed.
            level.Release();
        }
    }
}
