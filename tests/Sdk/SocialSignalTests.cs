/*
 * Checks that the achievements window marks a slot as unlocked when the matching achievement event
 * is fired on the SignalBus.
 */
using System.Linq;
using Game.Managers.SocialPlatformManager.Signals;
using Game.Tests.Support;
using Game.UI.AchievementDisplay;
using Game.UI.Windows.AchievementDisplay;
using Xunit;
using Zenject;

namespace Game.Tests.Sdk
{
    public class SocialSignalTests
    {
        /// <summary>The achievements window's slots are the only subscribers of AchievementUnlockedSignal.</summary>
        [Fact]
        public void UnlockedAchievement_ReachesItsSlotInTheAchievementsWindow()
        {
            using var game = GameHost.ToMenu();
            // Finds the slot for "level_1" under the window's slot container; inactive children
            // are included.
            var slot = game.Find<UiAchievementsWindow>("AchievementsWindow/Window/ScrollView/Viewport/AchievementSlots")
                .GetComponentsInChildren<UIAchivementDisplaySlot>(true).Single(s => s.AchievementID == "level_1");
            // A locked slot shows the blocked icon (alpha 1) and hides the unlocked one (alpha 0).
            Assert.Equal((0f, 1f), (slot.IconUnblocked.color.a, slot.IconBlocked.color.a));

            // AchievementProgressedSignal with the slot's ID swaps the two alphas.
            game.Resolve<SignalBus>().Fire(new AchievementProgressedSignal {Event = "level_1"});

            Assert.Equal((1f, 0f), (slot.IconUnblocked.color.a, slot.IconBlocked.color.a));
        }
    }
}
