/*
 * Tests RemoteSettingsManager's patches of level times, chest contents and product prices. The
 * patches are downloaded for the game version and cached as files, read from the cache while the
 * server is down, merged with the server's level patch, and removed when the server has none for
 * the version. The patched values are read through the manager itself and through PremiumMarket,
 * ChestManager and LevelSettingsManager.
 */
using System.IO;
using System.Linq;
using Game.Managers.ChestManager;
using Game.Managers.GameManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.PackManager;
using Game.Managers.RemoteSettingsManager;
using Game.Managers.VersionManager;
using Game.Systems.PremiumMarket;
using Player;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Services
{
    public class RemoteSettingsTests
    {
        /// <summary>
        /// Writes a cached patch file straight into the persistent data path before the host
        /// starts.
        /// </summary>
        private static void Cache(string file, string json) => File.WriteAllText(Path.Combine(Application.persistentDataPath, file), json);

        /// <summary>
        /// These cached patches differ from the server's: levels 7 and 35 have their own times,
        /// full_game costs 300, and there is no star chest and one level chest set holding 2
        /// hammers.
        /// </summary>
        private static void CacheOldPatches()
        {
            Cache(RemoteSettingsManager.LevelPatchFileName, "{\"levels\": {\"7\": {\"level_time\": 70, \"level_gold_time\": 35}, \"35\": {\"level_time\": 100, \"level_gold_time\": 50}}}");
            Cache(RemoteSettingsManager.PricePatchFileName, "{\"full_game\": 300}");
            Cache(RemoteSettingsManager.ChestPatchFileName, "{\"star\": [], \"level\": [[{\"item\": \"hammer\", \"count\": 2, \"weight\": 1}]]}");
        }


        [Fact]
        public void PatchesOfTheGameVersion_AreDownloadedCachedAndOverrideLevelTimesChestsAndPrices()
        {
            using var host = new ServiceHost();
            var remote = host.Resolve<RemoteSettingsManager>();
            Assert.True(host.RunUntilFired<RemoteSettingsLoadedSignal>());

            Assert.Equal(240, remote.GetLevelFullTime(35, 180));
            Assert.Equal(120, remote.GetLevelGoldTime(35, 90));
            // Level 36 has no patch, so the default passed in, 180, comes back unchanged.
            Assert.Equal(180, remote.GetLevelFullTime(36, 180));
            Assert.Equal(500, host.Resolve<PremiumMarket>().GetProduct("full_game").Price);
            var chests = host.Resolve<ChestManager>();
            // The items are ordered by type, so the comparison does not depend on the order in
            // which the chest lists them.
            Assert.Equal(new[] { (ChestSetItemType.Coin, 100), (ChestSetItemType.LifeRestore, 1) },
                chests.GetStarChest().Select(i => (i.ItemType, i.Count)).OrderBy(i => i.ItemType));
            Assert.Equal(30, chests.GetLevelChest().Single().Count);
            foreach (string file in new[] { RemoteSettingsManager.LevelPatchFileName, RemoteSettingsManager.ChestPatchFileName, RemoteSettingsManager.PricePatchFileName })
                Assert.True(File.Exists(Path.Combine(host.Game.DataPath, file)), file);

            // The level in play (0, the first) gets the patched times on its settings.
            Assert.True(host.RunUntil(() => host.Game.State == GameState.Menu && host.Resolve<PackManager>().ContainsScene("level_0")));
            // Firing the update signal for level 0 makes LevelSettingsManager read that level's
            // settings again, now with the patch applied.
            host.Resolve<SignalBus>().Fire(new LevelSettingsUpdatedSignal { Level = 0 });
            var levels = host.Resolve<LevelSettingsManager>();
            Assert.True(host.RunUntil(levels.IsInitialized, 10));
            Assert.Equal((200, 100, 40), (levels.GetLevelSettings().FullTime, levels.GetLevelSettings().GoldTime, levels.GetLevelSettings().SilverTime));
        }

        [Fact]
        public void CachedPatches_ApplyWhileTheServerIsDown_AndTheServerLevelPatchMergesOverThem()
        {
            using var host = new ServiceHost(up: false, configure: CacheOldPatches);
            var remote = host.Resolve<RemoteSettingsManager>();
            host.Game.RunUntil(() => false, 60);

            Assert.Equal(100, remote.GetLevelFullTime(35, 180));
            Assert.Equal(300, remote.GetProductPriceInCoins("full_game", 0));
            Assert.Equal(ChestSetItemType.Hammer, remote.GetLevelChestSets().Single().ChestItems.Single().ItemType);
            // The cached chest patch has an empty star list, so no star chest sets are offered.
            Assert.False(remote.IsStarChestSetsAviable());

            host.ServerUp();
            Assert.True(host.RunUntilFired<RemoteSettingsLoadedSignal>());
            Assert.Equal(240, remote.GetLevelFullTime(35, 180));
            // Level 7 exists only in the cached patch, so keeping 70 after the download shows that
            // the server patch was merged over the cache rather than replacing it.
            Assert.Equal(70, remote.GetLevelFullTime(7, 180));
            Assert.Equal(500, remote.GetProductPriceInCoins("full_game", 0));
            string saved = File.ReadAllText(Path.Combine(host.Game.DataPath, RemoteSettingsManager.LevelPatchFileName));
            Assert.Contains("\"7\"", saved);
            // The merged patch is written back, holding both the cached level 7 and the server's
            // 240 for level 35.
            Assert.Contains("\"level_time\": 240", saved);
        }

        [Fact]
        public void PatchesMissingForTheVersion_DeleteTheCachedFiles_ButKeepTheirValuesForTheSession()
        {
            using var host = new ServiceHost(configure: () =>
            {
                CacheOldPatches();
                PackServer.Installer<VersionManagerInstaller>().Version.Version = "0.9.0";
            });
            var remote = host.Resolve<RemoteSettingsManager>();
            Assert.True(host.RunUntilFired<RemoteSettingsLoadedSignal>());

            // Every cached patch file is removed, yet the values read from them at startup still
            // answer below.
            Assert.Empty(Directory.GetFiles(host.Game.DataPath, "patch_*.json"));
            Assert.Equal(100, remote.GetLevelFullTime(35, 180));
            Assert.Equal(300, remote.GetProductPriceInCoins("full_game", 0));
        }
    }
}
