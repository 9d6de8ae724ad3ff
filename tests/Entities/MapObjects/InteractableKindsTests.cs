using System.Linq;
using Game.Entities.Interactable;
using Game.Entities.Interactable.States;
using Game.Tests.Support;
using Game.UI.GameCanvas;
using Game.UI.TapableBar;
using UnityEngine;
using Xunit;
using static Game.Tests.Entities.MapObjects.MapObjectLevel;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.MapObjects
{
    /// <summary>Job 6, interactables: map objects that take taps, drops, presses or trades in their own way, and the animators they carry.</summary>
    public class InteractableKindsTests
    {
        [Fact]
        public void ARockForTaps_MovesOnlyIfTapsFillItsBarWhileAWorkerPushesIt_ElseItWaitsForAnotherOrder()
        {
            using var level = Playing(Hub(("Level/TapRock", "Rock", -3, -1)));
            var log = Record(level);
            var rock = Find<ManyInteractController>("Rock");
            var state = (ManyInteractState) rock.GetCurrentState();
            TapableBar[] Bars() => level.Resolve<UIGameCanvas>().transform.Find("TapableBar").GetComponentsInChildren<TapableBar>();

            // One tap orders the worker; untapped, its bar drains empty, and when the worker is done the rock is as it was.
            level.Tap(state.gameObject);
            Assert.True(level.RunUntil(() => state.IsStarted, 60 * 3));
            Assert.Single(Bars());
            Assert.True(level.RunUntil(() => log.Contains("removed Rock"), 60 * 4));
            Assert.Equal((0, false), (rock.GetCurrentStateIndex(), state.IsStarted));
            Assert.Empty(Bars());

            // The next tap orders it again; four more taps while the worker pushes fill the bar (past 4 units), and the rock moves once the worker is done.
            log.Clear();
            level.Tap(state.gameObject);
            Assert.True(level.RunUntil(() => state.IsStarted, 60 * 3));
            for (var i = 0; i < 4; i++)
                level.Tap(state.gameObject);
            Assert.Equal(1, Bars().Single().Fill.fillAmount);
            Assert.True(level.RunUntil(() => log.Contains("removed Rock"), 60 * 4));
            Assert.Equal(1, rock.GetCurrentStateIndex());
        }
    }
}
