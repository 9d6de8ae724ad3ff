/*
 * Tests of chest contents. Boot starts a host, runs a frame and saves a current level. The first
 * test applies a fixed chest and checks that bonus and booster stocks rise by each item's count
 * and that lives are refilled. The second test draws many level and star chests and checks the
 * number of distinct item types, the share of coins and which types appear at level 0.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.ChestManager;
using Game.Managers.GameManager;
using Game.Managers.LifesManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Menu;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Meta
{
    public class ChestTests
    {
        private static GameHost Boot(int currentLevel)
        {
            var game = new GameHost();
            EngineLoop.Frame();
            // The current level is saved after the first frame. The roll test later changes it
            // again to reach the locked case.
            game.Resolve<ISaveManager>().GetActiveStorage().SetCurrentLevel(currentLevel);
            return game;
        }

        [Fact]
        public void AnOpenedChest_GivesItsBonusBoostersAndLives()
        {
            using GameHost game = Boot(25);
            // A game over first costs a life, so the LifeRestore item has something to refill.
            game.ChangeState(GameState.GameOver);
            var chests = game.Resolve<ChestManager>();
            // Stocks are read before the chest, so the assertions are relative to whatever the
            // defaults are.
            int hammers = game.Resolve<BonusManager>().GetBonus(BonusType.MultifunctionalHammer).Settings.CountBonus;
            int speed = game.Resolve<BoosterManager>().GetBooster(BoosterType.Acceleration).Settings.CountBooster;
            int packs = game.Resolve<BoosterManager>().GetBooster(BoosterType.StartPack).Settings.CountBooster;

            // Each item adds its Count to the matching bonus or booster stock. LifeRestore, with
            // no count, refills lives.
            chests.ApplyChest(new List<ChestSetItem>
            {
                new ChestSetItem { ItemType = ChestSetItemType.Hammer, Count = 2 },
                new ChestSetItem { ItemType = ChestSetItemType.SpeedBooster, Count = 1 },
                new ChestSetItem { ItemType = ChestSetItemType.ResourceBooster, Count = 3 },
                new ChestSetItem { ItemType = ChestSetItemType.LifeRestore }
            }, ChestManager.EChestType.StarChest);

            Assert.Equal(hammers + 2, game.Resolve<BonusManager>().GetBonus(BonusType.MultifunctionalHammer).Settings.CountBonus);
            Assert.Equal(speed + 1, game.Resolve<BoosterManager>().GetBooster(BoosterType.Acceleration).Settings.CountBooster);
            Assert.Equal(packs + 3, game.Resolve<BoosterManager>().GetBooster(BoosterType.StartPack).Settings.CountBooster);
            Assert.True(game.Resolve<LifesManager>().IsFull);
            Assert.Equal(10, chests.GetLevelCompleteCount());
        }

        [Fact]
        public void Rolls_OneWeightedItemPerSet_DistinctAndUnlocked_LockedOnesDropped()
        {
            using GameHost game = Boot(25);
            var chests = game.Resolve<ChestManager>();
            // Each of 600 level chests holds two distinct item types. Coin comes first in 340 to
            // 460 of them, about 57% to 77%.
            List<List<ChestSetItem>> rolls = Enumerable.Range(0, 600).Select(_ => chests.GetLevelChest()).ToList();
            Assert.All(rolls, r => Assert.Equal(2, r.Select(i => i.ItemType).Distinct().Count()));
            int coins = rolls.Count(r => r[0].ItemType == ChestSetItemType.Coin);
            Assert.InRange(coins, 340, 460);

            // Each star chest holds three distinct item types.
            List<List<ChestSetItem>> stars = Enumerable.Range(0, 200).Select(_ => chests.GetStarChest()).ToList();
            Assert.All(stars, r => Assert.Equal(3, r.Select(i => i.ItemType).Distinct().Count()));

            // At level 0, 50 star chests together contain only Coin and LifeRestore. The types are
            // sorted before comparing, so the order of appearance does not matter.
            game.Resolve<ISaveManager>().GetActiveStorage().SetCurrentLevel(0);
            ChestSetItemType[] atStart = Enumerable.Range(0, 50).SelectMany(_ => chests.GetStarChest()).Select(i => i.ItemType).Distinct().ToArray();
            Assert.Equal(new[] { ChestSetItemType.Coin, ChestSetItemType.LifeRestore }, atStart.OrderBy(t => t));
        }
    }
}
