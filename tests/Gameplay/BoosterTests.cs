/*
 * Tests boosters chosen in the slots of the briefing and restart windows and spent when play
 * starts. MouseLevel is made with play: false to stay in the briefing, slots are clicked with
 * Program.Click to toggle their choice, and level.Play then starts the level. Each test checks the
 * BoosterSpentSignal list, the game state changes, the booster manager's counts, the slots' icons
 * and the effect on the level. The last test fires a BoosterAppliedSignal itself to drive the
 * building upgrade.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Managers.BoosterManager;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.BoosterManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
using Game.UI.BoosterSlot;
using Game.UI.PauseButton;
using Game.UI.GameCanvas;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.PauseWindow;
using Game.UI.Windows.PremiumMarketWindow;
using Game.UI.Windows.RestartWindow;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests.Gameplay
{
    public class BoosterTests
    {
        /// <summary>
        /// Both windows keep their slots under Content/BoostersSlots, so one helper serves the
        /// briefing window and the restart window.
        /// </summary>
        private static UIBoosterSlot[] Slots(Component window) => window.transform.Find("Content/BoostersSlots").GetComponentsInChildren<UIBoosterSlot>();

        private static bool Shows(UIBoosterSlot slot, string image) => slot.transform.Find(image).gameObject.activeSelf;

        [Fact]
        public void BoostersChosenInTheBriefing_AreSpentAndApplied_WhenPlayStarts()
        {
            // Level 20: both boosters are unlocked (acceleration at 10, start pack at 20); one of each is owned.
            using var level = new MouseLevel(LevelHost.SmallLevel, 20, play: false);
            var game = level.Game;
            var spent = new List<BoosterType>();
            // Spends are recorded in the order their signals arrive, which is then compared with
            // the slot order.
            game.Resolve<SignalBus>().Subscribe<BoosterSpentSignal>(s => spent.Add(s.BoosterType));
            var states = game.Signals<GameStateChangedSignal>();
            var slots = Slots(game.Resolve<BriefingWindow>());
            Assert.Equal(new[] {BoosterType.Acceleration, BoosterType.StartPack}, slots.Select(s => s.GetBoosterType()));
            foreach (var slot in slots)
            {
                // An unchosen slot shows its icon and no arrow; a click marks the choice with the
                // arrow.
                Assert.True(Shows(slot, "IconOn") && !Shows(slot, "Arrow"));
                Program.Click(slot.gameObject);
                Assert.True(Shows(slot, "Arrow"));
            }

            level.Play();

            // With boosters chosen, a BoosterApplying state comes between the briefing and
            // Gameplay.
            Assert.Equal(new[] {GameState.BoosterApplying, GameState.Gameplay}, states.Select(s => s.NewGameState));
            Assert.Equal(new[] {BoosterType.Acceleration, BoosterType.StartPack}, spent);
            // One of each was owned, so both counts drop to 0 and each slot then offers Buy.
            Assert.All(game.Resolve<BoosterManager>().GetBonuses(), b => Assert.Equal(0, b.Settings.CountBooster));
            Assert.All(slots, s => Assert.True(Shows(s, "Buy")));
            var scene = LevelHost.LoadedLevel();
            // Acceleration: the worker works 1.5 times as fast (the multiplier counts twice for work).
            Assert.Equal(2.25f, scene.Resolve<WorkerManager>().GetAllWorkers().Single().GetInteractMultiplier());
            // Start pack: each wood pile gives 2 more.
            var resources = scene.Resolve<ResourceManager>();
            level.Click(LevelHost.Piles()[0].transform.position);
            Assert.True(game.RunUntil(() => resources.GetResourceCount(EResourceType.Wood) == 7, 60 * 10));

            EngineLoop.ApplicationPause(true);
            // The spent counts of 0 reach the save storage on pause.
            Assert.All(game.Resolve<ISaveManager>().GetActiveStorage().GetBoostersSettings(), b => Assert.Equal(0, b.CountBooster));
        }

        [Fact]
        public void BoosterSlots_AreLockedBelowTheirLevel_ToggleTheirChoice_AndOfferTheShopWhenNoneAreLeft()
        {
            // Level 10: acceleration is unlocked, the start pack (20) is not.
            using var level = new MouseLevel(LevelHost.SmallLevel, 10, play: false);
            var game = level.Game;
            var spent = new List<BoosterType>();
            game.Resolve<SignalBus>().Subscribe<BoosterSpentSignal>(s => spent.Add(s.BoosterType));
            var slots = Slots(game.Resolve<BriefingWindow>());
            var acceleration = slots.Single(s => s.GetBoosterType() == BoosterType.Acceleration);
            var pack = slots.Single(s => s.GetBoosterType() == BoosterType.StartPack);
            // Below its unlock level the pack shows Lock and IconOff; the click on it below
            // chooses nothing.
            Assert.True(Shows(pack, "Lock") && Shows(pack, "IconOff"));
            Program.Click(pack.gameObject);
            Program.Click(acceleration.gameObject);
            // The second click on acceleration takes back the choice made by the first.
            Program.Click(acceleration.gameObject);
            Assert.False(Shows(acceleration, "Arrow"));

            level.Play();
            // Play starts with nothing spent, and the worker keeps the plain multiplier of 1.
            Assert.Empty(spent);
            Assert.Equal(1f, LevelHost.LoadedLevel().Resolve<WorkerManager>().GetAllWorkers().Single().GetInteractMultiplier());

            // None left: the slot offers the shop (in the restart window, the briefing being gone).
            game.Resolve<BoosterManager>().DecreaseBoosterCount(BoosterType.Acceleration, 1);
            // The pause button and then Restart in the pause window open the restart window, which
            // has its own slots.
            Program.Click(LevelHost.LoadedLevel().Resolve<UIGamePauseButton>().GetComponentInChildren<Button>().gameObject);
            game.Click<PauseWindow>("Restart");
            acceleration = Slots(game.Resolve<RestartWindow>()).Single(s => s.GetBoosterType() == BoosterType.Acceleration);
            Assert.True(Shows(acceleration, "Buy"));
            // With none left, a click opens the premium market instead of choosing the booster.
            Program.Click(acceleration.gameObject);
            Assert.True(game.IsShown<PremiumMarketWindow>());
        }

        [Fact]
        public void ABoosterChosenInTheRestartWindow_IsSpentWhenTheReplayStarts()
        {
            using var level = new MouseLevel(LevelHost.SmallLevel, 20);
            var game = level.Game;
            Program.Click(LevelHost.LoadedLevel().Resolve<UIGamePauseButton>().GetComponentInChildren<Button>().gameObject);
            game.Click<PauseWindow>("Restart");
            Assert.True(game.IsShown<RestartWindow>());
            var slot = Slots(game.Resolve<RestartWindow>()).Single(s => s.GetBoosterType() == BoosterType.StartPack);
            Program.Click(slot.gameObject);
            Assert.True(Shows(slot, "Arrow"));
            game.Click<RestartWindow>("Replay");
            // Replay takes the game back to PreGameplay; the choice made in the restart window
            // carries over to the next Play.
            Assert.True(game.RunUntil(() => game.State == GameState.PreGameplay));

            level.Play();
            // Only the chosen start pack is spent, and acceleration keeps its one.
            Assert.Equal((1, 0), (game.Resolve<BoosterManager>().GetBooster(BoosterType.Acceleration).Settings.CountBooster,
                game.Resolve<BoosterManager>().GetBooster(BoosterType.StartPack).Settings.CountBooster));
        }

        [Fact]
        public void UpgradeBuildings_FliesABuildIconToEachBuilding_ThenUpgradesIt_BeforePlayStarts()
        {
            using var level = new MouseLevel(LevelHost.SmallLevel, 20, play: false);
            var game = level.Game;
            // What a booster of that kind fires when it is applied (the booster manager owns none).
            game.Resolve<SignalBus>().Fire(new BoosterAppliedSignal {BoosterType = BoosterType.UpgradeBuildings});
            var house = Object.FindObjectOfType<WorkerBuilding>();
            // The house's current state object is named House before the upgrade and House2 after
            // it.
            Assert.Equal("House", house.CurrentState.GetGameObject().name);
            var states = game.Signals<GameStateChangedSignal>();
            var effect = new List<string>();
            // The effect signals fire on the level's own bus; each is logged as its status and the
            // name of the target's object.
            LevelHost.LoadedLevel().Resolve<SignalBus>().Subscribe<FXUpgradeBuildingSignal>(s => effect.Add(s.Status + " " + s.Task.GetTarget().GetGameObject().name));

            level.Play();

            Assert.Equal(new[] {GameState.BoosterApplying, GameState.Gameplay}, states.Select(s => s.NewGameState));
            // The icon's flight ends at the house (Running), which then bounces in dust (Finished).
            Assert.Equal(new[] {"Running WorkerHouse(Clone)", "Finished WorkerHouse(Clone)"}, effect);
            Assert.Equal("House2", house.CurrentState.GetGameObject().name);
            // The upgraded house gives a second worker within 60 * 5 steps.
            Assert.True(game.RunUntil(() => LevelHost.LoadedLevel().Resolve<WorkerManager>().GetAllWorkers().Length == 2, 60 * 5));
        }
    }
}
