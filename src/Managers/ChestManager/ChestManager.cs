/*
 * Rolls chest contents and grants them to the player. Each roll takes the star or level sets from
 * remote settings when those are available, and from the local ChestSetSettings otherwise. It
 * picks one weighted-random item per set and rerolls up to 100 times until every item is unlocked
 * for the current level and no item type repeats. Items still locked after the last try are
 * filtered out, so a chest can hold fewer items than there are sets. ApplyChest then adds each
 * item to the bonus, booster or life managers and reports it to analytics as a free item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Helpers;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.LifesManager;
using Game.Managers.RemoteSettingsManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;

namespace Game.Managers.ChestManager
{
    public class ChestManager
    {
        private readonly AnalyticsGlobalContext _analyticsGlobalContext;
        private readonly RemoteSettingsManager.RemoteSettingsManager _remoteSettingsManager;

        public ChestManager(ChestSetSettings chestSetSettings, BonusManager.BonusManager bonusManager,
            BoosterManager.BoosterManager boosterManager, ISaveManager saveManager,
            LifesManager.LifesManager lifesManager,
            IGameAnalyticsGroup gameAnalytics, AnalyticsGlobalContext analyticsGlobalContext,
            RemoteSettingsManager.RemoteSettingsManager remoteSettingsManager)
        {
            _chestSetSettings = chestSetSettings;
            _bonusManager = bonusManager;
            _boosterManager = boosterManager;
            _saveManager = saveManager;
            _lifesManager = lifesManager;
            _gameAnalytics = gameAnalytics;
            _analyticsGlobalContext = analyticsGlobalContext;
            _remoteSettingsManager = remoteSettingsManager;
        }

        public List<ChestSetItem> GetStarChest()
        {
            // Remote sets replace the local list as a whole; they are not merged with it.
            var sets = _remoteSettingsManager.IsStarChestSetsAviable()
                ? _remoteSettingsManager.GetStarChestSets()
                : _chestSetSettings.StarChestSets;
            // One generator feeds the first draw and every reroll, so each retry gets fresh
            // values.
            var rand = new Random();
            var items = sets.Select(x => x.GetRandomItem(rand)).ToList();

            // At most 100 rerolls after the first draw (101 draws in all), so the loop ends even
            // if validation never passes.
            var tryToGetRareItem = 0;
            while (!ValidateItems(items) && tryToGetRareItem < 100)
            {
                items = sets.Select(x => x.GetRandomItem(rand)).ToList();

                tryToGetRareItem++;
            }

            // Only locked items are removed here. A repeated type that survives the last reroll
            // stays, so two sets that keep yielding Coin return two Coin items.
            items = items.Where(IsValid).ToList();
            return items.ToList();
        }

        /// <summary>
        /// Hammer, SpeedBooster and ResourceBooster are valid only once the current level reaches
        /// the UnlockLevel of the related bonus or booster. With UnlockLevel 5, level 4 rejects the
        /// item and level 5 accepts it. Coin, LifeRestore and any other type are always valid.
        /// </summary>
        private bool IsValid(ChestSetItem item)
        {
            switch (item.ItemType)
            {
                case ChestSetItemType.Coin:
                    return true;
                case ChestSetItemType.Hammer:
                    return
                        _bonusManager.GetBonus(BonusType.MultifunctionalHammer).BalanceSettings.UnlockLevel <=
                        _saveManager.GetActiveStorage().GetCurrentLevel();
                case ChestSetItemType.SpeedBooster:
                    return
                        _boosterManager.GetBooster(BoosterType.Acceleration).BalanceSettings.UnlockLevel <=
                        _saveManager.GetActiveStorage().GetCurrentLevel();
                case ChestSetItemType.ResourceBooster:
                    return
                        _boosterManager.GetBooster(BoosterType.StartPack).BalanceSettings.UnlockLevel <=
                        _saveManager.GetActiveStorage().GetCurrentLevel();
                case ChestSetItemType.LifeRestore:
                    return true;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Passes only if every item is unlocked and no two items share a type. [Coin, Hammer]
        /// passes when Hammer is unlocked; [Coin, Coin] fails because 1 distinct type does not
        /// equal 2 items. An empty list passes.
        /// </summary>
        public bool ValidateItems(List<ChestSetItem> items)
        {
            var result = items.All(IsValid);
            if (result == false) return false;

            var uniqueCount = items.Select(x => x.ItemType).Distinct().Count();

            return uniqueCount == items.Count;
        }

        /// <summary>
        /// Same roll as GetStarChest, using the level chest sets.
        /// </summary>
        public List<ChestSetItem> GetLevelChest()
        {
            var sets = _remoteSettingsManager.IsLevelChestSetsAviable()
                ? _remoteSettingsManager.GetLevelChestSets()
                : _chestSetSettings.LevelChestSets;
            var rand = new Random();
            var items = sets.Select(x => x.GetRandomItem(rand)).ToList();

            var tryToGetRareItem = 0;
            while (!ValidateItems(items) && tryToGetRareItem < 100)
            {
                items = sets.Select(x => x.GetRandomItem(rand)).ToList();

                tryToGetRareItem++;
            }

            items = items.Where(item => { return IsValid(item); }).ToList();
            return items.ToList();
        }

        /// <summary>
        /// Read from the local settings only; remote settings are not consulted.
        /// </summary>
        public int GetLevelCompleteCount()
        {
            return _chestSetSettings.LevelCompleteCount;
        }

        /// <summary>
        /// The reason is ChestLevel for a level chest and ChestStar otherwise. Coin items match no
        /// case and are neither granted nor reported here.
        /// </summary>
        public void ApplyChest(List<ChestSetItem> chestItems, EChestType chestType)
        {
            var currentLevel = _saveManager.GetActiveStorage().GetCurrentLevel();

            foreach (var chestItem in chestItems)
            {
                switch (chestItem.ItemType)
                {
                    case ChestSetItemType.Hammer:
                        _gameAnalytics.ItemForFree(AnalyticsHelper.ConvertType(BonusType.MultifunctionalHammer),
                            chestItem.Count,
                            (chestType == EChestType.LevelChest) ? EBuyItemReason.ChestLevel : EBuyItemReason.ChestStar);

                        _bonusManager.IncreaseBonusCount(BonusType.MultifunctionalHammer, chestItem.Count);
                        break;
                    case ChestSetItemType.SpeedBooster:
                        _gameAnalytics.ItemForFree(AnalyticsHelper.ConvertType(BoosterType.Acceleration),
                            chestItem.Count,
                            (chestType == EChestType.LevelChest) ? EBuyItemReason.ChestLevel : EBuyItemReason.ChestStar);

                        _boosterManager.IncreaseBoosterCount(BoosterType.Acceleration, chestItem.Count);
                        break;
                    case ChestSetItemType.ResourceBooster:
                        _gameAnalytics.ItemForFree(AnalyticsHelper.ConvertType(BoosterType.StartPack),
                            chestItem.Count,
                            (chestType == EChestType.LevelChest) ? EBuyItemReason.ChestLevel : EBuyItemReason.ChestStar);

                        _boosterManager.IncreaseBoosterCount(BoosterType.StartPack, chestItem.Count);
                        break;
                    case ChestSetItemType.LifeRestore:
                        // LifeRestore ignores the item's Count. Analytics receives NotEnoughLife,
                        // read before any restoring, and then lives are restored one at a time
                        // until full.
                        _gameAnalytics.ItemForFree(EAnalyticsItemType.LifeRestore, _lifesManager.NotEnoughLife,
                            (chestType == EChestType.LevelChest) ? EBuyItemReason.ChestLevel : EBuyItemReason.ChestStar);

                        // Ends only when IsFull becomes true, so each RestoreLife call must move
                        // the lives toward full.
                        while (_lifesManager.IsFull == false)
                        {
                            _lifesManager.RestoreLife();
                        }
                        break;
                }
            }
        }

        private readonly ChestSetSettings _chestSetSettings;
        private readonly IGameAnalyticsGroup _gameAnalytics;
        private readonly LifesManager.LifesManager _lifesManager;
        private readonly ISaveManager _saveManager;
        private readonly BonusManager.BonusManager _bonusManager;
        private readonly BoosterManager.BoosterManager _boosterManager;

        /// <summary>
        /// Chooses the analytics reason in ApplyChest; any value other than LevelChest counts as a
        /// star chest.
        /// </summary>
        public enum EChestType
        {
            StarChest,
            LevelChest
        }
    }
}
