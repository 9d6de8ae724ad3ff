/*
 * Tests that a tutorial FSM built with TutorialKit waits in its first state until play starts. Its
 * actions then act on the level's own services: the camera shake signal and the bonus count.
 */
using System.Collections.Generic;
using Game.FSMCustom;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.CameraManager.Signals;
using Game.Tests.Support;
using Xunit;
using Zenject;

namespace Game.Tests.Tutorial
{
    public class FsmMapTests
    {
        [Fact]
        public void TheTutorialWaitsForPlay_ThenItsActionsRunWithTheSceneServices()
        {
            using var level = new LevelHost(build: TutorialKit.With(LevelHost.SmallLevel, fsm =>
            {
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Shake");
                fsm.AddState("Shake", new ShakeCamera()).AddTransition("FINISHED", "Bonus");
                fsm.AddState("Bonus", new BonusCountChange {BonusType = BonusType.CancelTask, Count = 5}).AddTransition("FINISHED", "Done");
                fsm.AddState("Done");
            }));
            var shakes = new List<(float, float)>();
            // The subscription starts before loading, so the shake fired during play is recorded.
            level.Resolve<SignalBus>().Subscribe<CameraShakedSignal>(s => shakes.Add((s.Time, s.Force)));
            Assert.True(level.Load());
            Assert.Equal("Wait", TutorialKit.Step);

            Assert.True(level.Play());

            Assert.Equal("Done", TutorialKit.Step);
            // The ShakeCamera action, left with its defaults, fires a single signal with time 2
            // and force 0.1.
            Assert.Equal(new[] {(2f, 0.1f)}, shakes);
            Assert.Equal(5, level.Resolve<BonusManager>().GetBonus(BonusType.CancelTask).Settings.CountBonus);
        }
    }
}
