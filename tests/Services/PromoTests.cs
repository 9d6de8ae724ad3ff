/*
 * Tests PromoServiceManager. The feed and its banners are downloaded and cached under .promocache,
 * and the promo button opens PromoGamesWindow with one slot per game. The banner cache is kept or
 * cleared depending on the date stored in PlayerPrefs under promo_date.
 */
using System.IO;
using System.Linq;
using Game.Managers.PromoSeviceManager;
using Game.UI.Buttons.Promo;
using Game.UI.Windows.Promo;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Services
{
    // The feed names its banners on the port of the asset's setting, so these tests serve there (or use what serves there).
    public class PromoTests
    {
        private static string CacheFolder => Path.Combine(PromoServiceManager.GetSaveDirectory(), ".promocache");

        [Fact]
        public void FeedAndBanners_AreDownloadedAndCached_AndTheWindowShowsThemAndOpensTheirLinks()
        {
            using var host = new ServiceHost(port: 8080);
            var promo = host.Resolve<PromoServiceManager>();
            var loaded = host.Signals<PromoLoadedSignal>();
            GameObject button = null;
            host.MenuWithButtons(0, s =>
            {
                s.Add<CanvasGroup>("MenuCanvas/Promo");
                s.Add<Button>("MenuCanvas/Promo");
                button = s.Add<UIPromoButton>("MenuCanvas/Promo", "_buttonText", s.Add<Text>("MenuCanvas/Promo/Text")).gameObject;
            });
            Assert.True(host.RunUntil(() => promo.isReady));

            // Valley comes as the JPEG beside its PNG, Tower only as PNG; this game itself ("Game" in main.ini) is left out.
            Assert.Equal(new[] { "Valley", "Tower" }, promo.gameDefinitions.Select(g => g.name));
            // Both banners decode to 64 × 32, whichever image format each one came in.
            Assert.All(promo.gameDefinitions, g => Assert.Equal((64, 32), (g.loadedTexture.width, g.loadedTexture.height)));
            // One cached file per banner.
            Assert.Equal(2, Directory.GetFiles(CacheFolder).Length);

            Assert.Single(loaded);
            Assert.True(button.GetComponent<CanvasGroup>().interactable);
            Program.Click(button);
            Assert.True(host.Game.IsShown<PromoGamesWindow>());
            // The window has three slots but only the first two are filled, one per game, so Game3
            // stays hidden.
            Assert.Equal(new[] { true, true, false }, new[] { "Game1", "Game2", "Game3" }.Select(b => host.Game.Find<PromoGamesWindow>(b).activeSelf));
            Assert.Equal(64, host.Game.Find<PromoGamesWindow>("Game2").GetComponent<Image>().sprite.texture.width);
            host.Game.Click<PromoGamesWindow>("Game2");
            Assert.True(host.Logged("Application.OpenURL: http://games.example/tower"));
        }

        [Fact]
        public void ANewFeedDate_ClearsTheBannerCache_TheSameDateKeepsIt()
        {
            string date = "2024-05-01";
            // The callback reads date when it runs, and the test expects it to run again on
            // Restart, so changing date below changes the stored date and recreates the extra file
            // for the second start.
            using var host = new ServiceHost(port: 8080, configure: () =>
            {
                PlayerPrefs.SetString("promo_date", date);
                Directory.CreateDirectory(CacheFolder);
                File.WriteAllText(Path.Combine(CacheFolder, "old"), "");
            });
            Assert.True(host.RunUntilFired<PromoLoadedSignal>());
            // The stored date matches the feed's date here, so the existing cache, extra file
            // included, is kept.
            Assert.True(File.Exists(Path.Combine(CacheFolder, "old")));

            date = "2024-01-01";
            host.Game.Restart();
            Assert.True(host.RunUntilFired<PromoLoadedSignal>());

            Assert.False(File.Exists(Path.Combine(CacheFolder, "old")));
            Assert.Equal(2, Directory.GetFiles(CacheFolder).Length);
            // After clearing, the stored date is set to the feed's date, which is the value the
            // first start used.
            Assert.Equal("2024-05-01", PlayerPrefs.GetString("promo_date"));
        }
    }
}
