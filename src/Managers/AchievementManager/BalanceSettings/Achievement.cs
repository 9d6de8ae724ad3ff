/*
 * Asset defining one achievement: the event key that progress signals use, a Steam identifier and
 * the count needed to unlock.
 */
using UnityEngine;

namespace Game.Managers.AchievementManager.BalanceSettings
{
	[CreateAssetMenu(fileName = "AchievementSettings", menuName = "AchievementSettings/AchievementBalanceSettings")]
	public class Achievement : ScriptableObject
	{
		public string Event;

		public string SteamEventId;
	
		public int GoalCount;
	}
}
