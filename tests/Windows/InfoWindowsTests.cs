/*
 * Covers the informational menu windows: leaderboard, achievements, rating, error and popup boxes,
 * network notices and the pack loading window. Each test starts a game at the menu, sometimes with
 * a named profile, and seeds state through the managers or the signal bus. It then shows a window
 * and checks its texts, the callbacks or signals its buttons trigger, and that the windows close.
 * Texts are compared after localisation, so keys passed to windows are checked by the strings they
 * resolve to.
 */
using System;
using System.Linq;
using Facebook.Unity;
using Game.Managers.AchievementManager;
using Game.Managers.FreeSpaceManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.NetworkManager;
using Game.Managers.RateManager;
using Game.Systems.AnalyticsSystem;
using Game.Tests.Support;
using Game.UI.AchievementDisplay;
using Game.UI.Windows.AchievementDisplay;
using Game.UI.Windows.ComingSoonWindow;
using Game.UI.Windows.GenericErrorWindow;
using Game.UI.Windows.GenericPopupWindow;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.LeaderBoardWindow;
using Game.UI.Windows.LoadingPackWindow;
using Game.UI.Windows.NetworkErrorWindow;
using Game.UI.Windows.PurchaseErrorWindow;
using Game.UI.Windows.RateWindow;
using Game.UI.Windows.UpdateWindow;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests.Windows
{
    public class InfoWindowsTests
    {
        [Fact]
        public void Leaderboard_LocalProfilesAmongTheFakePlayers_OverallAndPerLevelPages()
        {
            using var game = WindowKit.AtMenu("Ann");
            // Completing level index 0 with a score of 20000 gives the active profile an entry to
            // rank among the sample players.
            game.Resolve<LevelCompletedManager>().LevelCompleted(0, 3, 20000, "Ann", 42);

            game.Windows().Show<LeaderBoardWindow>();
            string[] names = Enumerable.Range(1, 5).Select(i => game.Text<LeaderBoardWindow>("Profile" + i)).ToArray();
            string[] scores = Enumerable.Range(1, 5).Select(i => game.Text<LeaderBoardWindow>("Score" + i)).ToArray();
            Assert.Equal("Ann", names[2]);
            // Rows run from the highest score down, and 20000 lands third. It prints as 20.000,
            // while 9161 prints without a separator.
            Assert.Equal(new[] {"36.645", "32.980", "20.000", "18.322", "9161"}, scores);
            Assert.Equal("Overall rating", game.Text<LeaderBoardWindow>("Description"));

            // Right moves to the page for level index 0, labelled Level 1.1. There the profile is
            // first and its time field is empty.
            game.Click<LeaderBoardWindow>("Right");
            game.Settle();
            Assert.Equal("Level 1.1", game.Text<LeaderBoardWindow>("Description"));
            Assert.Equal(("Ann", "20.000", ""), (game.Text<LeaderBoardWindow>("Profile1"), game.Text<LeaderBoardWindow>("Score1"), game.Text<LeaderBoardWindow>("Time1")));
            game.Click<LeaderBoardWindow>("Left");
            Assert.Equal("Overall rating", game.Text<LeaderBoardWindow>("Description"));
            // Cancel starts the close. The next part shows the window again before settling.
            game.Click<LeaderBoardWindow>("Cancel");
            Assert.False(game.IsShown<LeaderBoardWindow>());

            // Reopened while it still fades out, it stays up; a profile named like a sample player is listed once, with its own score.
            game.Resolve<Game.Managers.SaveManager.Interfaces.ISaveManager>().CreateStorage("Kai", "Kai.dat");
            game.Resolve<LevelCompletedManager>().LevelCompleted(0, 3, 50000, "Kai", 42);
            game.Windows().Show<LeaderBoardWindow>();
            game.Settle();
            Assert.True(game.Windows().GetWindow<LeaderBoardWindow>().gameObject.activeSelf);
            // Row 1 holds the new profile's 50000, and row 2 belongs to a different sample player.
            Assert.Equal(("Kai", "50.000", "Mira"), (game.Text<LeaderBoardWindow>("Profile1"), game.Text<LeaderBoardWindow>("Score1"), game.Text<LeaderBoardWindow>("Profile2")));
        }

        [Fact]
        public void Achievements_CountAndMarkWhatTheActiveProfileUnlocked()
        {
            using var game = WindowKit.AtMenu("Ann");
            var achievements = game.Resolve<AchievementManager>();
            // Looks up the single slot, active or not, whose AchievementID matches.
            UIAchivementDisplaySlot Slot(string id) => game.Find<UiAchievementsWindow>("AchievementsWindow/Window/ScrollView/Viewport/AchievementSlots")
                .GetComponentsInChildren<UIAchivementDisplaySlot>(true).Single(s => s.AchievementID == id);

            game.Windows().Show<UiAchievementsWindow>();
            // The total comes from the manager's dictionary, so the label reads as the unlocked
            // count over that total.
            int all = achievements._achievementsDictionary.Count;
            Assert.Equal("0/" + all, game.Text<UiAchievementsWindow>("Unlocked"));
            // A locked achievement keeps its unlocked icon fully transparent.
            Assert.Equal(0f, Slot("level_1").IconUnblocked.color.a);
            game.Click<UiAchievementsWindow>("Cancel");
            game.Settle();

            // Unlocking for the active profile before reopening raises the counter to 1 and shows
            // the icon at alpha 1.
            achievements.SetAchievementUnlocked(achievements._achievementsDictionary["level_1"], "Ann");
            game.Windows().Show<UiAchievementsWindow>();
            Assert.Equal("1/" + all, game.Text<UiAchievementsWindow>("Unlocked"));
            Assert.Equal(1f, Slot("level_1").IconUnblocked.color.a);
        }

        [Fact]
        public void Rate_SendsTheStarsShown_ThanksAfterwards_NeverCountsAsRated()
        {
            using var game = WindowKit.AtMenu();
            var rate = game.Resolve<RateManager>();
            // Names of the app events FB has logged that start with Rate.
            string[] Rated() => FB.StandInAppEvents.Select(e => e.Name).Where(n => n.StartsWith("Rate")).ToArray();

            game.Windows().Show<RateWindow>();
            game.Click<RateWindow>("Star2/Button");
            // Later, after picking a star, neither sends an event nor marks the game rated, since
            // only one Rate event is found below.
            game.Click<RateWindow>("Later");
            Assert.False(rate.IsRated());
            game.Settle();

            game.Windows().Show<RateWindow>();
            game.Click<RateWindow>("Rate");
            // No star was clicked on the reopened window and the event reports 5, so the earlier
            // pick of star 2 was not kept.
            Assert.Equal(new[] {"Rate: 5"}, Rated());
            Assert.True(rate.IsRated());
            // A thanks box follows within RunUntil's limit of 60.
            Assert.True(game.RunUntil(() => game.IsShown<ErrorWindow>(), 60));
        }

        [Fact]
        public void Rate_LaterWithNeverTicked_CountsAsRated()
        {
            using var game = WindowKit.AtMenu();
            game.Windows().Show<RateWindow>();
            // Ticking Never and then pressing Later marks the game rated without sending any Rate
            // event.
            game.Find<RateWindow>("Never").GetComponent<Toggle>().isOn = true;
            game.Click<RateWindow>("Later");
            Assert.True(game.Resolve<RateManager>().IsRated());
            Assert.DoesNotContain(FB.StandInAppEvents, e => e.Name.StartsWith("Rate"));
        }

        [Fact]
        public void ErrorBoxes_ShowTheirTexts_OkRunsTheCallback()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();
            int oks = 0;

            // The keys rate.thanks and rate.infotext resolve to the header and body texts, and the
            // Action runs on Yes.
            windows.Show<ErrorWindow>("rate.thanks", "rate.infotext", (Action) (() => oks++));
            Assert.Equal("Thank you!", game.Text<ErrorWindow>("Header"));
            game.Settle();
            game.Click<ErrorWindow>("Yes");
            Assert.Equal(1, oks);
            Assert.False(game.IsShown<ErrorWindow>());

            windows.Show<GenericErrorWindow>("ui.popup.nogems.ok", "ui.window.networkerror.warning", (Action) (() => oks++));
            Assert.Equal("Check your internet connection.", game.Text<GenericErrorWindow>("Error"));
            // Cancel closes the generic error box without running its callback. Exit does run it,
            // raising the count to 2.
            game.Click<GenericErrorWindow>("Cancel");
            Assert.Equal(1, oks);
            game.Settle();
            windows.Show<GenericErrorWindow>("ui.popup.nogems.ok", "ui.window.networkerror.warning", (Action) (() => oks++));
            game.Click<GenericErrorWindow>("Exit");
            Assert.Equal(2, oks);

            // The popup writes MessageText into Error and OkText into ExitText, and Exit calls
            // OkCallback.
            windows.Show<GenericPopupWindow>(new GenericPopupWindowParams {HeaderText = "H", MessageText = "M", OkText = "O", ScreenType = EScreenType.NoGemsPopup, OkCallback = () => oks++});
            Assert.Equal(("M", "O"), (game.Text<GenericPopupWindow>("Error"), game.Text<GenericPopupWindow>("ExitText")));
            game.Click<GenericPopupWindow>("Exit");
            Assert.Equal(3, oks);
            Assert.Empty(windows.OpenedWindows);
        }

        [Fact]
        public void NetworkWindows_AskForACheck_AndCloseOnTheirButtons()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();
            int checks = 0;
            // Counts NetworkForceCheckSignal across the three windows.
            game.Resolve<SignalBus>().Subscribe<NetworkForceCheckSignal>(() => checks++);

            windows.Show<NetworkErrorWindow>();
            windows.Show<ComingSoonWindow>();
            windows.Show<UpdateWindow>();
            // Each of the three windows fires one check as it is shown.
            Assert.Equal(3, checks);
            Assert.Equal("No connection", game.Find<NetworkErrorWindow>("Header").GetComponent<TMPro.TextMeshProUGUI>().text);
            game.Click<UpdateWindow>("Update");
            game.Click<ComingSoonWindow>("Ok");
            game.Click<NetworkErrorWindow>("Ok");
            // Closing them top first through their own buttons leaves none open.
            Assert.Empty(windows.OpenedWindows);
            game.Settle();

            windows.Show<UpdateWindow>();
            game.Click<UpdateWindow>("Exit");
            // PurchaseErrorWindow shows its fixed message without any arguments.
            windows.Show<PurchaseErrorWindow>();
            Assert.Equal("The purchase failed.", game.Text<PurchaseErrorWindow>("Error"));
            game.Click<PurchaseErrorWindow>("Exit");
            Assert.Empty(windows.OpenedWindows);
        }

        [Fact]
        public void LoadingPack_ClosesOnANetworkOrSpaceError()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();
            var bus = game.Resolve<SignalBus>();

            windows.Show<LoadingPackWindow>();
            Assert.True(game.IsShown<LoadingPackWindow>());
            // A NetworkErrorSignal on the bus hides the loading window without a click.
            bus.Fire(new NetworkErrorSignal());
            Assert.False(game.IsShown<LoadingPackWindow>());
            game.Settle();

            windows.Show<LoadingPackWindow>();
            // A SpaceErrorSignal hides it in the same way.
            bus.Fire(new SpaceErrorSignal());
            Assert.False(game.IsShown<LoadingPackWindow>());
            game.Settle();

            windows.Show<LoadingPackWindow>();
            // Cancel closes it by hand.
            game.Click<LoadingPackWindow>("Cancel");
            Assert.False(game.IsShown<LoadingPackWindow>());
        }
    }
}
