/*
 * Checks two puzzle objects in one level: rune stones whose Buttons array is set to three
 * switches, and molehills linked to two waypoints. The runes' progress is read from the name of
 * the current animation on track 0, and each switch's progress from its state index. After the
 * full sequence the stones leave their waypoint and their collider is off. The mole part taps
 * HoleA and waits for the mole to come up at holeB.
 */
using System.Linq;
using Game.Entities.Interactable;
using Game.Managers.PathFinding;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using static Game.Tests.Entities.MapObjects.MapObjectLevel;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.MapObjects
{
    /// <summary>Puzzles on the map: rune stones opened by switches pressed in order, and a mole to chase between its holes.</summary>
    public class PuzzleObjectTests
    {
        [Fact]
        public void RuneStones_OpenOnceTheirSwitchesArePressedInOrder_AWrongSwitchResetsThem_AndATappedMoleHopsToItsOtherHole()
        {
            WayPoint stonesPoint = null, holeA = null, holeB = null;
            using var level = Playing(wayPoints =>
            {
                Hub(("Level/RuneStones", "Runes", -3, -1), ("Level/Switch", "Rune 1", -3, -2.5f), ("Level/Switch", "Rune 2", -1.5f, -2.5f), ("Level/Switch", "Rune 3", -0.2f, -2.5f))(wayPoints);
                var hub = wayPoints.GetChild(1).GetComponent<WayPoint>();
                // stonesPoint is the wayPoints child at index 2, which holds the rune stones that
                // Hub placed.
                stonesPoint = wayPoints.GetChild(2).GetComponent<WayPoint>();
                holeA = LevelHost.Point(wayPoints, -3, 0.5f, hub);
                holeB = LevelHost.Point(wayPoints, -1.5f, 0.8f, hub);
                var moles = LevelHost.Place("Level/Molehills", -3, 0.5f);
                moles.name = "Moles";
                moles.transform.Find("HoleB").position = holeB.transform.position;
                holeA.ConnectedGameObjects = holeB.ConnectedGameObjects = new[] {moles};
                // Buttons is filled from the switches found by name, so Rune 1, 2, 3 is the order
                // they must be pressed in.
                Object.FindObjectOfType<RuneStonesController>().Buttons = new[] {"Rune 1", "Rune 2", "Rune 3"}.Select(n => GameObject.Find(n).GetComponent<ButtonController>()).ToArray();
            });
            var runes = Find<RuneStonesController>("Runes");
            // Returns null when track 0 has no current entry.
            string Animation() => runes.SkeletonAnimation.AnimationState.GetCurrent(0)?.Animation.Name;
            int On(string name) => Find<ButtonController>(name).GetCurrentStateIndex();

            Assert.True(Order(level, "Rune 1"));
            Assert.Equal(("1", 1), (Animation(), On("Rune 1")));
            // Pressing Rune 3 out of turn resets: animation "2", both pressed switches back at 0,
            // and the stones still on their waypoint.
            Assert.True(Order(level, "Rune 3"));
            Assert.Equal(("2", 0, 0), (Animation(), On("Rune 1"), On("Rune 3")));
            Assert.Contains(runes.gameObject, stonesPoint.GetGameObjects());
            // Pressing all three in order ends on animation "5".
            foreach (var name in new[] {"Rune 1", "Rune 2", "Rune 3"}) Assert.True(Order(level, name));
            Assert.Equal("5", Animation());
            Assert.Empty(stonesPoint.GetGameObjects());
            Assert.False(runes.GetComponentInChildren<Collider2D>().enabled);

            var moles = Find<Molehills>("Moles");
            Assert.Equal((1, 0), (holeA.GetGameObjectsCount(), holeB.GetGameObjectsCount()));
            // Tapping HoleA empties both waypoints while the mole is hidden; within 61 steps it
            // registers on holeB and only HoleB is shown.
            level.Tap(moles.transform.Find("HoleA").gameObject);
            Assert.Equal((0, 0), (holeA.GetGameObjectsCount(), holeB.GetGameObjectsCount()));
            Assert.True(level.RunUntil(() => holeB.GetGameObjectsCount() == 1, 61));
            Assert.True(moles.transform.Find("HoleB").gameObject.activeSelf);
            Assert.False(moles.transform.Find("HoleA").gameObject.activeSelf);
        }
    }
}
