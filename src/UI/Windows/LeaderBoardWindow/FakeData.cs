/*
 * Builds a five-row leaderboard from localized placeholder names and generated scores.
 * GetFakeScoreTable pairs each name with a score. On page 0 the score is a fixed entry from
 * _scoreTable. On later pages it comes from GetScoreFakeAccount, using the page number minus one
 * as the level. GetGeneralRaiting then sorts the rows highest first and keeps five. Levels 0 and 1
 * read the fixed _fakeScore and _fakeTime entries, while higher levels take the gold time from
 * LevelSettings. The counter argument picks a per-row multiplier, so it must be 0 to 4.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Managers.LevelSettingsManager;
using Game.Systems.LocalizationSystem;

namespace Game.UI.Windows.LeaderBoardWindow
{
	public class FakeData
	{
		private readonly ILevelSettingsProvider _levelSettingsProvider;
		private readonly LocalizationSystem _localizationSystem;

		private readonly int[] _fakeScore = {30, 35};
		private readonly int[] _fakeTime = {10, 20};
		private readonly float[] _scoreDivide = {1.2f, 1.1f, 0.95f, 0.7f, 0.5f};
		private readonly int[] _scoreTable = {36645, 32980, 18322, 9161, 5436};
		private readonly float[] _timeDivide = {0.2f, 0.3f, 0.45f, 0.7f, 0.9f};
		
		public List<string> FakeUserList = new List<string>();
		
		public FakeData(LocalizationSystem localizationSystem, ILevelSettingsProvider levelSettingsProvider)
		{
			_localizationSystem = localizationSystem;
			_levelSettingsProvider = levelSettingsProvider;
		}

		/// <summary>
		/// Example: with gold time 60, full time 100 and counter 2, the result is 40 + 60 * 0.45 =
		/// 67. At level 0 the same counter gives 10 * 0.45 = 4.5.
		/// </summary>
		public double GetTimeForFakeAccount(int level, int counter, LevelSettings settings)
		{
			int time = 0;
			int lostTime = 0;;
			if (level <= 1)
			{
				time = _fakeTime[level];
			}
			else
			{
				time = GetTimeOnGold(settings);
				lostTime = GetTimeLeftOnGold(settings);
			}

			return lostTime + time * _timeDivide[counter];
		}
		
		/// <summary>
		/// Example: level 0 with counter 0 gives (int)(30 * 3 * 1.2) = 108. Above level 1, the gold
		/// time replaces the base value.
		/// </summary>
		public int GetScoreFakeAccount(int level, int counter, LevelSettings settings)
		{
			int score = 0;

			if (level <= 1)
			{
				score = _fakeScore[level];
			}
			else
			{
				score = GetTimeOnGold(settings);
			}

			return (int) (score * 3 * _scoreDivide[counter]);
		}
		
		public void InitFakeUserList()
		{
			FakeUserList = new List<string>();
			for (var i = 0; i <= 4; i++)
			{
				var name = _localizationSystem._("ui.leaderboard.fakeboard.fakeuser" + i);
				FakeUserList.Add(name);
			}
		}
		
		public IEnumerable<KeyValuePair<string, int>> GetFakeScoreTable(int pagenumber, LevelSettings settings)
		{
			var fakeColumn = new Dictionary<string, int>();
			for (var i = 0; i <= 4; i++)
			{
				var name = _localizationSystem._("ui.leaderboard.fakeboard.fakeuser" + i);
				int score;
				if (pagenumber <= 0)
				{
					score = _scoreTable[i];
				}
				else
				{
					score = GetScoreFakeAccount(pagenumber - 1, i, settings);
				}

				// Add throws if two keys localize to the same name.
				fakeColumn.Add(name, score);
			}

			return GetGeneralRaiting(5, fakeColumn);
		}

		protected IEnumerable<KeyValuePair<string, int>> GetGeneralRaiting(int columnCount, Dictionary<string, int> column)
		{
			var all = column.ToList();
			// Sorting ascending and then reversing gives descending order; equal scores keep no
			// guaranteed order.
			all.Sort((pair1, pair2) => pair1.Value.CompareTo(pair2.Value));
			all.Reverse();
			return all.Take(columnCount);
		}

		public int GetTimeOnGold(LevelSettings settings)
		{
			return settings.GoldTime;
		}
		
		public int GetTimeLeftOnGold(LevelSettings settings)
		{
			return settings.FullTime - settings.GoldTime;
		}
	}
}
