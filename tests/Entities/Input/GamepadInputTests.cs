using System.Collections.Generic;
using System.Linq;
using Game.Managers.InputManager;
using Game.Managers.TaskManager.Signals;
using Game.Tests.Support;
using InControl;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Entities.Input
{
    /// <summary>
    /// Gamepad: a virtual pad selects usable map objects with the stick and gives an order with its first button; the level's
    /// gamepad frame (GamepadTargetHandler) marks the selection with the corners its state sets.
    /// </summary>
    public class GamepadInputTests
    {
        [Fact]
        public void TheStick_MovesTheSelectionToTheNearestUsableObjectThatWay_AFrameMarksIt_AndTheButtonGivesItAnOrder()
        {
            using var level = new MouseLevel(wayPoints =>
            {
                MouseInputTests.Named(wayPoints);
                LevelHost.Place("Level/GamepadTarget", 0, 0).name = "Frame";
                LevelHost.Place("Level/WoodPile", 0, -3).name = "Below";
                LevelHost.Point(wayPoints, 0, -3, wayPoints.GetChild(0).GetComponent<Game.Managers.PathFinding.WayPoint>());
            });
            var frame = GameObject.Find("Frame").transform;
            var bus = level.Resolve<SignalBus>();
            var selected = new List<string>();
            var orders = new List<string>();
            bus.Subscribe<GameobjectAvailableSignal>(s => selected.Add(s.GameObject == null ? "nothing" : s.GameObject.name));
            bus.Subscribe<TaskCreatedSignal>(s => orders.Add(s.Task.GetTarget().GetGameObject().name));
            var pad = new InputDevice("Pad");

            // The settings window's gamepad switch (off for a new profile).
            level.Game.Resolve<Game.Systems.ControlSettings.ControllSettings>().Gamepad = true;
            InControl.InputManager.AttachDevice(pad);
            level.Frames(2);
            void Push(InputControlType stick)
            {
                pad.Press(stick);
                level.Frames(20);
                pad.Release(stick);
                level.Frames(20);
            }
            Push(InputControlType.LeftStickLeft);
            Assert.Equal("House", selected.Last());
            // The house's states set no corners: the frame goes to it hidden.
            Assert.Equal((GameObject.Find("House").transform.position, 0f), (frame.position, frame.GetComponent<CanvasGroup>().alpha));
            // A pile straight below the house: down selects it, up the house again.
            Push(InputControlType.LeftStickDown);
            Assert.Equal("Below", selected.Last());
            Push(InputControlType.LeftStickUp);
            Assert.Equal("House", selected.Last());
            Push(InputControlType.LeftStickRight);
            // The second pile stands behind the first on the path, so it is never offered.
            Assert.Equal("Pile0", selected.Last());
            Assert.DoesNotContain("Pile1", selected);
            // The pile's state sets corners 0.5 out each way: the frame shows round it, pulsing up to a tenth larger.
            Assert.True(level.RunUntil(() => frame.GetComponent<CanvasGroup>().alpha == 1, 30));
            Vector3 rightUp = frame.Find("RightUp").position, leftDown = frame.Find("LeftDown").position;
            Assert.Equal(GameObject.Find("Pile0").transform.position, (rightUp + leftDown) / 2);
            Assert.InRange(rightUp.x - leftDown.x, 1f, 1.1f);

            pad.Press(InputControlType.Action1);
            level.Frames(1);
            pad.Release(InputControlType.Action1);
            level.Frames(1);
            Assert.Equal(new[] {"Pile0"}, orders);
        }
    }
}
