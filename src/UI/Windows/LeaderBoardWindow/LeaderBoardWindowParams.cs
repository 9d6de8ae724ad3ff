/*
 * Holds one value, Level, as parameters for the leaderboard window.
 */
namespace Game.UI.Windows.LeaderBoardWindow
{
	public class LeaderBoardWindowParams
	{
		public int Level;
	}
}
