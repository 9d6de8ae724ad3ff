/*
 * Checks what each analytics system receives when IGameAnalyticsGroup is called. The game is
 * booted to the menu so the Adjust, Facebook, Unity Analytics and Amplitude SDKs have started.
 * After each call the tests read the events each SDK recorded, showing that one call is sent in a
 * different form to each system, or not sent to some at all.
 */
using System.Linq;
using com.adjust.sdk;
using Facebook.Unity;
using Game.Entities.Enums;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.CoinManager;
using Game.Systems.AnalyticsSystem;
using Game.Tests.Support;
using UnityEngine.Analytics;
using Xunit;

namespace Game.Tests.Sdk
{
    public class AnalyticsTests
    {
        [Fact]
        public void LevelStart_ReachesEveryAnalyticsSystem_OnceTheSdksHaveStarted()
        {
            using var game = GameHost.ToMenu();
            // Adjust is configured for the production environment, and Facebook activation runs
            // exactly once during boot.
            Assert.Equal(AdjustEnvironment.Production, Adjust.StandInConfig.Environment);
            Assert.Equal(1, FB.StandInActivateAppCount);

            game.Resolve<IGameAnalyticsGroup>().LevelStart(4);

            Assert.Equal(4, AnalyticsEvent.StandInEvents.Single(e => e.Name == "level_start").Data["level_number"]);
            Assert.Equal(4, FB.StandInAppEvents.Single(e => e.Name == "level_start").Parameters["level_number"]);
            Assert.Equal(4, Amplitude.Instance.StandInEvents.Single(e => e.Name == "level_start").Properties["level_number"]);
            // Adjust receives no event for a level start.
            Assert.Empty(Adjust.StandInTrackedEvents);
        }

        [Fact]
        public void LevelResultsAndRatings_EachSystemSendsItsOwnShare()
        {
            using var game = GameHost.ToMenu();
            var analytics = game.Resolve<IGameAnalyticsGroup>();

            // The fourth argument is reported as time_left_with_reward, 55 here.
            analytics.LevelWon(7, 2, 40, 55, 10);
            analytics.LevelWon(15, 3, 30, 45, 0);
            analytics.LevelLosed(8, 60);
            analytics.Rate(4);

            var unityWon = AnalyticsEvent.StandInEvents.Where(e => e.Name == "level_won").ToList();
            Assert.Equal(new object[] {7, 15}, unityWon.Select(e => e.Data["level_number"]));
            Assert.Equal(55, unityWon[0].Data["time_left_with_reward"]);
            Assert.Equal(60, AnalyticsEvent.StandInEvents.Single(e => e.Name == "level_losed").Data["closeness"]);
            // Unity Analytics gets no event for a rating.
            Assert.DoesNotContain(AnalyticsEvent.StandInEvents, e => e.Name.StartsWith("Rate"));

            // Facebook: only levels 15 and 30 count as won, and the rating is in the event name.
            Assert.Equal(new[] {"level_15_won", "level_losed", "Rate: 4"}, FB.StandInAppEvents.Select(e => e.Name));

            // Amplitude leaves the progress out of a loss.
            var amplitude = Amplitude.Instance.StandInEvents;
            Assert.Equal(new object[] {7, 15}, amplitude.Where(e => e.Name == "level_won").Select(e => e.Properties["level_number"]));
            // Amplitude has a loss event without the closeness field that Unity Analytics
            // receives.
            Assert.False(amplitude.Single(e => e.Name == "level_losed").Properties.ContainsKey("closeness"));

            // Adjust hears the rating only.
            var review = Assert.Single(Adjust.StandInTrackedEvents);
            Assert.Equal("ADJUST_EVENT_TOKEN_B", review.EventToken);
            // Adjust sends the rating as the text "4" in its stars callback parameter.
            Assert.Equal("4", review.CallbackParameters.Single(p => p.Key == "stars").Value);
        }

        [Fact]
        public void Screens_DeadlocksAndTutorialSteps_OnlyWhatTheSystemsKnowIsSent()
        {
            using var game = GameHost.ToMenu();
            var analytics = game.Resolve<IGameAnalyticsGroup>();

            // The settings visit and the tutorial step below reach no system, and the deadlock's
            // resource type is sent as its name.
            analytics.ScreenVisit(EScreenType.PremiumMarket);
            analytics.ScreenSpentTime(EScreenType.ChestStar, 12);
            analytics.ScreenVisit(EScreenType.Settings);
            analytics.LevelDeadlockDetected(9, EResourceType.Wood);
            analytics.TutorialStep("tap", 2);
            analytics.FirstInteraction();

            // Only the premium market visit, the chest-star time, the deadlock and the first
            // interaction are sent, in call order.
            Assert.Equal(new[] {"window_shop_visit", "window_chest_star_quit", "deadlock_detected", "first_interaction"},
                AnalyticsEvent.StandInEvents.Select(e => e.Name));
            Assert.Equal(12, AnalyticsEvent.StandInEvents[1].Data["spent_time"]);
            Assert.Equal("Wood", AnalyticsEvent.StandInEvents[2].Data["resource_type"]);
            // Amplitude receives exactly the same events in the same order as Unity Analytics.
            Assert.Equal(AnalyticsEvent.StandInEvents.Select(e => e.Name), Amplitude.Instance.StandInEvents.Select(e => e.Name));
        }

        [Fact]
        public void CoinsAndHammers_UpdateTheUserProperties()
        {
            using var game = GameHost.ToMenu();

            game.Resolve<CoinManager>().Increase(25);
            game.Resolve<BonusManager>().IncreaseBonusCount(BonusType.MultifunctionalHammer, 2);

            var properties = Amplitude.Instance.StandInUserProperties;
            // The 100 starting coins plus 25 gives 125.
            Assert.Equal(125, properties["currency_in_coins"]);
            // Adding 2 hammers gives 5, so a new profile starts with 3.
            Assert.Equal(5, properties["boost_hammer_count"]);
        }
    }
}
