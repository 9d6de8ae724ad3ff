/*
 * Signal payloads for achievement progress, achievement unlocks and score reports.
 */
namespace Game.Managers.SocialPlatformManager.Signals
{
	public class AchievementProgressedSignal
	{
		public string Event;


		/// <summary>
		/// Progress counts as one step when the sender does not set Count.
		/// </summary>
		public int Count = 1;
	}

	public class AchievementUnlockedSignal
	{
		public string Event;
	}

	public class ScoreReportedSignal
	{
		public string String;
		public long Count;
	}
}
