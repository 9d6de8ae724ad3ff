/*
 * Tests the bonus slots in the level's HUD by mouse clicks on a MouseLevel. It covers the undo
 * bonus that cancels the last order, the hammer that is armed from its slot and spent on a tapped
 * building, and a bought hammer flying to its slot. Slot finds a slot in the loaded level's
 * UIBonusDisplay, Shows reads whether one of its icons is active, and Press clicks its click
 * target. Checks read resource counts, the task manager, the bonus manager's counts, the slot
 * texts and the save storage after a pause.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Effects.FXDroppableItem;
using Game.Helpers.DevModeManager;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.CoinManager;
using Game.Managers.GameManager;
using Game.Managers.ResourceManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TaskManager;
using Game.Tests.Support;
using Game.UI.BonusDisplay;
using Game.UI.GameCanvas;
using Game.UI.GlobalCanvas;
using Game.UI.Windows;
using Game.UI.Windows.BuyBonusWindow;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests.Gameplay
{
    public class BonusTests
    {
        /// <summary>
        /// The display is resolved from the loaded level, while BonusManager is resolved from the
        /// game.
        /// </summary>
        private static UIBonusDisplaySlot Slot(BonusType type) => LevelHost.LoadedLevel().Resolve<UIBonusDisplay>().GetBonusSlot(type);

        private static bool Shows(UIBonusDisplaySlot slot, string image) => slot.transform.Find(image).gameObject.activeSelf;

        // The slot's click target, active in every state (the icons come and go with it).
        private static void Press(UIBonusDisplaySlot slot) => Program.Click(slot.transform.Find("RaycastTarget").gameObject);

        [Fact]
        public void TheUndoSlot_CancelsTheLastOrder_AndTheHammerSlot_SpendsAChargeOnTheTappedBuilding()
        {
            // Level 6: both bonuses are unlocked (the undo at 3, the hammer at 5; on its unlock level a slot is hidden until the tutorial shows it).
            using var level = new MouseLevel(LevelHost.SmallLevel, 6);
            var game = level.Game;
            var scene = LevelHost.LoadedLevel();
            var resources = scene.Resolve<ResourceManager>();
            var house = Object.FindObjectOfType<WorkerBuilding>();
            var piles = LevelHost.Piles();
            var undo = Slot(BonusType.CancelTask);
            var hammer = Slot(BonusType.MultifunctionalHammer);
            // With no order given yet, the undo slot is off while the hammer is ready.
            Assert.True(Shows(hammer, "IconOn") && Shows(undo, "IconOff"));

            foreach (var pile in piles)
            {
                // The target is taken before each click, so each pile is checked for its own 5
                // wood.
                int wood = resources.GetResourceCount(EResourceType.Wood) + 5;
                level.Click(pile.transform.position);
                Assert.True(game.RunUntil(() => resources.GetResourceCount(EResourceType.Wood) == wood, 60 * 10));
            }
            // The house lacked 5 wood once the last pile was gathered, which the deadlock handler handed over; then the 5 carried home came.
            Assert.True(game.RunUntil(() => resources.GetResourceCount(EResourceType.Wood) == 15, 60 * 10));

            // An order for the next worker takes 10 wood; the undo slot lights up and cancels it.
            level.Click(house.transform.position);
            // The order took 10 of the 15 wood at once.
            Assert.Equal(5, resources.GetResourceCount(EResourceType.Wood));
            Assert.True(Shows(undo, "IconOn"));
            // The level steps for 30 steps between the order and the undo.
            game.RunUntil(() => false, 30);
            Press(undo);
            // The undo gives back all 10 wood and marks the house's task as Cancelled.
            Assert.Equal(15, resources.GetResourceCount(EResourceType.Wood));
            Assert.Equal(ETaskStatus.Cancelled, scene.Resolve<TaskManager>().GetTaskForTarget(house).GetStatus());
            Assert.True(Shows(undo, "IconOff"));

            // The hammer: armed from its slot, a hammer over the building, a tap swings it.
            var applied = game.Signals<HammerBonusApplied>();
            Press(hammer);
            Assert.True(Shows(hammer, "IconActive"));
            // Single: only the house takes the hammer in this level, so exactly one hammer sprite
            // is shown, and it sits on the house.
            var icon = scene.Resolve<UIGameCanvas>().transform.Find("FXHammer").GetComponentsInChildren<SpriteRenderer>().Single();
            Assert.Equal(house.transform.position, icon.transform.position);
            level.Click(house.transform.position);
            Assert.True(game.RunUntil(() => applied.Count == 1, 60));
            Assert.Same(house, applied[0].Target);
            // The hammer costs no wood; it uses one charge, leaving 2.
            Assert.Equal(15, resources.GetResourceCount(EResourceType.Wood));
            Assert.Equal(2, game.Resolve<BonusManager>().GetBonus(BonusType.MultifunctionalHammer).Settings.CountBonus);
            Assert.Equal("2", hammer.transform.Find("CountContent/Count").GetComponent<Text>().text);

            // Counts are saved when the game pauses.
            EngineLoop.ApplicationPause(true);
            // ApplicationPause(true) writes the counts to the active storage, which then holds 2
            // for the hammer.
            var saved = game.Resolve<ISaveManager>().GetActiveStorage().GetBonusesSettings();
            Assert.Equal(2, saved.Single(s => s.Type == BonusType.MultifunctionalHammer).CountBonus);
        }

        [Fact]
        public void AnArmedHammer_IsPutAwayWithoutSpendingACharge_FromItsSlot_AndWhenTheLevelIsLost()
        {
            using var level = new MouseLevel(LevelHost.SmallLevel, 6);
            var game = level.Game;
            var hammer = Slot(BonusType.MultifunctionalHammer);
            var hammers = LevelHost.LoadedLevel().Resolve<UIGameCanvas>().transform.Find("FXHammer");
            var bonus = game.Resolve<BonusManager>().GetBonus(BonusType.MultifunctionalHammer);
            // The slot glows are found by the name prefix BonusSlot on their particle systems.
            ParticleSystem[] Glows() => Object.FindObjectsOfType<ParticleSystem>().Where(p => p.name.StartsWith("BonusSlot")).ToArray();

            // Armed, the slot glows and each building that takes the hammer shows one.
            Press(hammer);
            Assert.Single(hammers.GetComponentsInChildren<SpriteRenderer>());
            // The glow sits at the slot's position moved by Vector3.back, one unit less on z.
            Assert.Equal(hammer.transform.position + Vector3.back, Glows().Single().transform.position);
            // A second press disarms the hammer: no hammer sprites, no glow, and the slot back to
            // IconOn.
            Press(hammer);
            Assert.Empty(hammers.GetComponentsInChildren<SpriteRenderer>());
            Assert.Empty(Glows());
            Assert.True(Shows(hammer, "IconOn"));

            Press(hammer);
            // The dev mode Lost command ends the level while the hammer is still armed.
            game.Resolve<SignalBus>().Fire(new DevModeCommandSignal {Command = DevModeCommandSignal.ECommand.Lost});
            Assert.True(game.RunUntil(() => game.State == GameState.GameOver, 60 * 10));
            // The bonus is stopped and keeps all 3 of its charges.
            Assert.Equal((BonusState.Stop, 3), (bonus.Settings.State, bonus.Settings.CountBonus));
            Assert.Empty(hammers.GetComponentsInChildren<SpriteRenderer>());
        }

        [Fact]
        public void ABoughtHammer_FliesToItsSlotInTheHud_AndIsCountedWhenItArrives()
        {
            using var level = new MouseLevel(LevelHost.SmallLevel, 5);
            var game = level.Game;
            var hammer = Slot(BonusType.MultifunctionalHammer);
            var bonus = game.Resolve<BonusManager>().GetBonus(BonusType.MultifunctionalHammer);
            // 100 coins are added so the purchase in the window can go through.
            game.Resolve<CoinManager>().Increase(100);

            game.Resolve<WindowManager>().Show<BuyBonusWindow>(BonusType.MultifunctionalHammer);
            game.Click<BuyBonusWindow>("Buy");
            var flights = game.Resolve<UIGlobalCanvas>().transform.Find("FXDroppableItems");
            // One item flies after Buy, and the count stays at 3 while it is in the air.
            Assert.Single(flights.GetComponentsInChildren<FXDroppableItem>());
            Assert.Equal(3, bonus.Settings.CountBonus);
            // The count becomes 4 only when the flight ends, within 60 * 3 steps; the flying item
            // is then gone.
            Assert.True(game.RunUntil(() => bonus.Settings.CountBonus == 4, 60 * 3));
            Assert.Empty(flights.GetComponentsInChildren<FXDroppableItem>());
            Assert.Equal("4", hammer.transform.Find("CountContent/Count").GetComponent<Text>().text);
        }
    }
}
