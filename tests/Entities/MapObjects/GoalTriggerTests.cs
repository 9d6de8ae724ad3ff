using System;
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Interactable;
using Game.Entities.Interactable.States;
using Game.Managers.GoalManager;
using Game.Managers.GoalManager.Signals;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using Zenject;
using static Game.Tests.Entities.MapObjects.MapObjectLevel;

namespace Game.Tests.Entities.MapObjects
{
    /// <summary>
    /// Goal triggers: a bell whose last state (GoalProviderState) reports the bell's goal tag as a goal event and starts the
    /// environment effects the scene gives it, here a particle wave standing elsewhere on the map.
    /// </summary>
    public class GoalTriggerTests
    {
        /// <summary>The goals level with a bell at (-3,-2.5) tagged with the tag, and a particle wave at (-5,2); setUp gets the bell's goal state.</summary>
        internal static LevelHost BellLevel(string tag, Action<GoalProviderState> setUp) => LevelHost.Playing("LevelSettings/GoalsSettings", wayPoints =>
        {
            Hub(("Level/Bell", "Bell", -3, -2.5f))(wayPoints);
            LevelHost.Place("Level/ParticleWave", -5, 2).name = "Wave";
            Find<StateController>("Bell").GoalTag = tag;
            setUp(GameObject.Find("Bell").GetComponentInChildren<GoalProviderState>(true));
        });

        [Fact]
        public void ABellRungByAWorker_ReportsItsGoal_AndStartsTheParticleWaveWhereItStands()
        {
            using var level = BellLevel("bell", rung => rung.Environments = new[] {GameObject.Find("Wave")});
            var events = new List<GoalEventSignal>();
            level.Resolve<SignalBus>().Subscribe<GoalEventSignal>(s => events.Add(s));
            var ring = Find<ParticleSystem>("Wave/Ring");
            Assert.Equal((0.001f, false), (ring.shape.radius, ring.isPlaying));

            Assert.True(Order(level, "Bell"));
            Assert.True(level.RunUntil(() => events.Count > 0, 5));
            Assert.Equal(("bell", Find<StateController>("Bell")), (events.Single().String, events.Single().GoalTarget));
            Assert.Equal((2, 1), level.Resolve<GoalManager>().GetAllGoals().Where(g => g.GetId() == "bell").Select(g => (g.GetTotalCount(), g.GetCurrentCount())).Single());
            // The wave moves to the bell (keeping its depth) and its ring grows back to its radius of 3 in 0.4 s per unit, then stops.
            var wave = GameObject.Find("Wave").transform.position;
            Assert.Equal((-3f, -2.5f), (wave.x, wave.y));
            Assert.True(ring.isPlaying);
            Assert.True(level.RunUntil(() => !ring.isPlaying, 90));
            Assert.Equal(3f, ring.shape.radius);
        }

        [Fact]
        public void AnUntaggedObject_ReportsNoGoal_ButStartsItsEffectsAfterItsPause_SkippingEmptyAndEffectlessEntries()
        {
            using var level = BellLevel("", rung =>
            {
                rung.FXSettings.PauseEffect = 1;
                rung.Environments = new[] {null, new GameObject("Rock"), GameObject.Find("Wave")};
            });
            var events = 0;
            level.Resolve<SignalBus>().Subscribe<GoalEventSignal>(() => events++);
            var ring = Find<ParticleSystem>("Wave/Ring");

            Assert.True(Order(level, "Bell"));
            Assert.False(level.RunUntil(() => ring.isPlaying, 50));
            Assert.True(level.RunUntil(() => ring.isPlaying, 20));
            Assert.Equal(0, events);
            Assert.Equal(2, level.Resolve<GoalManager>().GetAllGoals().Single(g => g.GetId() == "bell").GetCurrentCount());
        }
    }
}
