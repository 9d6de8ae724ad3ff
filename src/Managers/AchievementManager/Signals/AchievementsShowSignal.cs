/*
 * Empty marker signal; subscribers react to its type alone, as it carries no data.
 */
namespace Game.Managers.AchievementManager.Signals
{
	public class AchievementsShowSignal {}
}
