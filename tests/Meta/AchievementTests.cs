/*
 * Tests of achievement progress driven by signals on the Zenject SignalBus. Boot starts a host,
 * runs one frame and then records the event name of every AchievementUnlockedSignal in the
 * caller's list, so the tests can check which unlocks fired and in what order. Progress and unlock
 * state are read from the AchievementManager per profile, including after a restart.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Managers.AchievementManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.SocialPlatformManager.Signals;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Meta
{
    public class AchievementTests
    {
        private static GameHost Boot(List<string> unlocked)
        {
            var game = new GameHost();
            EngineLoop.Frame();
            // The caller's list is filled by this subscription for as long as the host runs.
            game.Resolve<SignalBus>().Subscribe<AchievementUnlockedSignal>(s => unlocked.Add(s.Event));
            return game;
        }

        [Fact]
        public void Progress_CountsPerProfile_UnlocksAtTheGoal_AndIsSaved()
        {
            var unlocked = new List<string>();
            using GameHost game = Boot(unlocked);
            var bus = game.Resolve<SignalBus>();
            var achievements = game.Resolve<AchievementManager>();

            bus.Fire(new AchievementProgressedSignal { Event = "food_100", Count = 60 });
            // An event with no matching achievement must not throw or disturb other counts.
            bus.Fire(new AchievementProgressedSignal { Event = "no_such_event" });
            Assert.Equal(60, achievements.GetProfileInfo("Player").AchievementData["food_100"].CurrentCount);
            Assert.Empty(unlocked);
            // 60 + 50 passes the goal of 100 and unlocks food_100 once. The third 50 neither
            // unlocks it again nor raises the count above 100.
            bus.Fire(new AchievementProgressedSignal { Event = "food_100", Count = 50 });
            bus.Fire(new AchievementProgressedSignal { Event = "food_100", Count = 50 });
            Assert.Equal(new[] { "food_100" }, unlocked);
            Assert.Equal(100, achievements.GetProfileInfo("Player").AchievementData["food_100"].CurrentCount);

            var saves = game.Resolve<ISaveManager>();
            // Progress goes to the active profile. After switching to the new profile "Ann", 60
            // counts for Ann only and unlocks nothing there.
            saves.SetActiveStorage(saves.CreateStorage("Ann").FileName);
            bus.Fire(new AchievementProgressedSignal { Event = "food_100", Count = 60 });
            Assert.False(achievements.IsAchievementUnlocked("food_100", "Ann"));
            Assert.Equal(60, achievements.GetProfileInfo("Ann").AchievementData["food_100"].CurrentCount);

            // After the restart a freshly resolved manager still reports Player's unlock and Ann's
            // count of 60.
            game.Restart();
            EngineLoop.Frame();
            achievements = game.Resolve<AchievementManager>();
            Assert.True(achievements.IsAchievementUnlocked("food_100", "Player"));
            Assert.Equal(60, achievements.GetProfileInfo("Ann").AchievementData["food_100"].CurrentCount);
        }

        [Fact]
        public void Triumph_IsEarnedWhenEveryOtherAchievementIsUnlocked()
        {
            var unlocked = new List<string>();
            using GameHost game = Boot(unlocked);
            var bus = game.Resolve<SignalBus>();
            var achievements = game.Resolve<AchievementManager>();
            // Reads the manager's internal dictionary, so every achievement except triumph is
            // driven straight to its own goal count.
            var others = achievements._achievementsDictionary.Values.Where(a => a.Event != "triumph").ToList();

            foreach (var achievement in others) bus.Fire(new AchievementProgressedSignal { Event = achievement.Event, Count = achievement.GoalCount });

            // Triumph unlocks last, after all the others, and the unlocked total is all the others
            // plus triumph.
            Assert.Equal("triumph", unlocked.Last());
            Assert.Equal(others.Count + 1, achievements.GetUnlockedAchievementsCount("Player"));
        }
    }
}
