/*
 * Exercises the spell meter and spell bar on the small level. Each test opens a level in play
 * through Playing, resolves its managers from the level's container, advances frames with RunUntil
 * and casts by clicking the bar's buttons through Cast. Spell and achievement signals are gathered
 * from the SignalBus into lists, so the tests check both which events fire and their order. The
 * meter fills either with time in play or when IncreaseSpellPointSignal is fired to reach a
 * threshold sooner.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Managers.LevelCompletedManager;
using Game.Managers.ResourceManager;
using Game.Managers.SocialPlatformManager.Signals;
using Game.Managers.SpellManager;
using Game.Managers.SpellManager.Signals;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
using Game.UI.SpellBar;
using Player;
using Xunit;
using Zenject;

namespace Game.Tests.Gameplay
{
    public class SpellTests
    {
        // GameplaySettings: acceleration at 10 points of the meter, an extra worker at 20, bonus resources at 100;
        // the meter fills by half a point a second.
        internal static LevelHost Playing() => LevelHost.Playing("LevelSettings/GameplaySettings", LevelHost.SmallLevel);

        /// <summary>
        /// Looked up again through the resolved UISpellBar on every call, so each check sees the
        /// button's current lock state.
        /// </summary>
        private static UISpellButton Button(LevelHost level, ESpellType type) => level.Resolve<UISpellBar>().GetSpellButton(type);

        /// <summary>
        /// Clicks the button's game object as a player would, rather than calling SpellManager, so
        /// a locked button's refusal is part of what is covered.
        /// </summary>
        private static void Cast(LevelHost level, ESpellType type) => Program.Click(Button(level, type).Button.gameObject);

        [Fact]
        public void TheMeterFillsInPlay_ALockedSpellButtonTakesNoClick_AndAccelerationCastFromTheSpellBar_SpeedsTheWorkersUpForItsTime()
        {
            using var level = Playing();
            var spells = level.Resolve<SpellManager>();
            // Single also asserts that the level starts with exactly one worker, whose multiplier
            // is read before and after the spell.
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().Single();
            var signals = new List<string>();
            var bus = level.Resolve<SignalBus>();
            // Both handlers write to one list, so the order of starts and stops across spell types
            // is kept.
            bus.Subscribe<SpellStartedSignal>(s => signals.Add("started " + s.SpellType));
            bus.Subscribe<SpellStopedSignal>(s => signals.Add("stopped " + s.SpellType));
            Assert.Equal(new[] {ESpellType.Acceleration, ESpellType.AdditionalWorker, ESpellType.BonusResources},
                level.Resolve<UISpellBar>().GetComponentsInChildren<UISpellButton>().Select(b => b.GetSpellType()));
            Assert.False(Button(level, ESpellType.Acceleration).IsAviability());
            // Locked, the button is disabled (Button.enabled = false): a click casts nothing.
            Cast(level, ESpellType.Acceleration);
            Assert.Empty(signals);

            // 10 points at half a point a second take 20 seconds, which is 1200 frames at 60 a
            // second; the limit of 60 * 21 leaves one second over.
            Assert.True(level.RunUntil(() => Button(level, ESpellType.Acceleration).IsAviability(), 60 * 21));
            // Progress is a fraction of the full meter: 10 of the 100 points reads as about 0.1.
            Assert.InRange(spells.GetCurrentSpellProgress(), 0.099f, 0.11f);
            Assert.False(Button(level, ESpellType.AdditionalWorker).IsAviability());
            Cast(level, ESpellType.Acceleration);

            Assert.Equal(new[] {"started Acceleration"}, signals);
            // Read without running a frame, so the cast takes effect in the click's own frame.
            Assert.Equal(2.25f, worker.GetInteractMultiplier());
            // A condition that is always false makes RunUntil a plain wait of 31 frames. Those
            // frames add about a quarter point, 0.0026 of the meter, so a reading under 0.01 shows
            // that the cast emptied it.
            level.RunUntil(() => false, 31);
            Assert.InRange(spells.GetCurrentSpellProgress(), 0f, 0.01f);
            // The stop must come within 11 seconds of play, and the multiplier returns to 1 once
            // it does.
            Assert.True(level.RunUntil(() => signals.Count == 2, 60 * 11));
            Assert.Equal("stopped Acceleration", signals[1]);
            Assert.Equal(1f, worker.GetInteractMultiplier());
        }

        [Fact]
        public void AnExtraWorker_JoinsForTheSpellsTime_AndBonusResources_PayFoodAndWoodAtOnce()
        {
            using var level = Playing();
            var bus = level.Resolve<SignalBus>();
            var workers = level.Resolve<WorkerManager>();
            var resources = level.Resolve<ResourceManager>();
            // What a spell-restoring map object fires: 20 points come in over 100 frames.
            bus.Fire(new IncreaseSpellPointSignal {Point = 20});
            // The signal's 20 points come in over 100 frames, so 101 frames are enough to reach
            // the worker's threshold.
            Assert.True(level.RunUntil(() => Button(level, ESpellType.AdditionalWorker).IsAviability(), 101));

            Cast(level, ESpellType.AdditionalWorker);
            Assert.Equal(2, workers.GetAllWorkers().Length);
            bus.Fire(new IncreaseSpellPointSignal {Point = 20});
            level.RunUntil(() => false, 101);
            // Although 20 more points have come in, the button stays locked while the extra worker
            // is in play.
            Assert.False(Button(level, ESpellType.AdditionalWorker).IsAviability());
            // The extra worker leaves within 11 seconds, once the spell's time runs out.
            Assert.True(level.RunUntil(() => workers.GetAllWorkers().Length == 1, 60 * 11));

            bus.Fire(new IncreaseSpellPointSignal {Point = 100});
            Assert.True(level.RunUntil(() => Button(level, ESpellType.BonusResources).IsAviability(), 101));
            Cast(level, ESpellType.BonusResources);
            // Read right after the click with no frame run, so the bonus is paid at once.
            Assert.Equal((7, 14), (resources.GetResourceCount(EResourceType.Food), resources.GetResourceCount(EResourceType.Wood)));
        }

        [Fact]
        public void SpellAchievements_CountThreeAccelerations_TwoSpellsAtOnce_AndALevelWonWithoutSpells()
        {
            using var level = Playing();
            var bus = level.Resolve<SignalBus>();
            var events = new List<string>();
            bus.Subscribe<AchievementProgressedSignal>(s => events.Add(s.Event));
            // 20 points meet both acceleration's 10 and the worker's 20. The 11-second limit
            // covers the 100-frame ramp and any wait for the button to unlock.
            void Fill(ESpellType type)
            {
                bus.Fire(new IncreaseSpellPointSignal {Point = 20});
                Assert.True(level.RunUntil(() => Button(level, type).IsAviability(), 60 * 11));
            }

            // Past level 10, a level won before any spell is cast counts as won without spells.
            bus.Fire(new LevelCompletedSignal {Level = 11, Stars = 3});
            // The first win with no spell cast reports level_without_spells and then
            // gold_without_bonus.
            Assert.Equal(new[] {"level_without_spells", "gold_without_bonus"}, events);
            events.Clear();

            Fill(ESpellType.Acceleration);
            Cast(level, ESpellType.Acceleration);
            Fill(ESpellType.AdditionalWorker);
            Cast(level, ESpellType.AdditionalWorker);
            // Only events naming a spell or a bonus are kept. double_bonus comes with the second
            // cast, ahead of that cast's own use_spell events.
            Assert.Equal(new[] {"use_spell", "use_spell_20", "double_bonus", "use_spell", "use_spell_20"}, events.Where(e => e.Contains("spell") || e.Contains("bonus")));
            events.Clear();
            Fill(ESpellType.Acceleration);
            Cast(level, ESpellType.Acceleration);
            Fill(ESpellType.Acceleration);
            Cast(level, ESpellType.Acceleration);
            // Two more accelerations make three in this level.
            Assert.Contains("acceleration_3_times", events);

            // Won after the spells have run out, it was not won without spells.
            level.RunUntil(() => false, 60 * 11);
            events.Clear();
            bus.Fire(new LevelCompletedSignal {Level = 11, Stars = 3});
            // The spells cast earlier in the level stop this win from counting as one without
            // spells.
            Assert.DoesNotContain("level_without_spells", events);
        }
    }
}
