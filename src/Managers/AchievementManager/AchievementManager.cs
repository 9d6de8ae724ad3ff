/*
 * Tracks each profile's achievement progress and spell usage, and saves it through the save
 * manager's active storage. Progress arrives as AchievementProgressedSignal: AchievementIncrease
 * drops events that no configured asset defines or that are already complete, and IncreaseCounter
 * adds the count and unlocks once the goal is reached. All state lives in one Settings object
 * holding ProfileInfo entries matched by profile display name. That object is written back after
 * most changes and again on Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.AchievementManager.BalanceSettings;
using Game.Managers.AchievementManager.Signals;
using Game.Managers.SaveManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.SocialPlatformManager.Signals;
using Game.Managers.SpellManager;
using Game.UI.MainMenu;
using UnityEngine;
using Zenject;

namespace Game.Managers.AchievementManager
{
	public class AchievementManager : IDisposable
	{
		/// <summary>
		/// Saved progress for one profile: completion per achievement event and a used flag per
		/// spell type.
		/// </summary>
		[Serializable]
		public class ProfileInfo
		{
			public Dictionary<string, AchievementInfo> AchievementData = new Dictionary<string, AchievementInfo>();
			public Dictionary<ESpellType, bool> SpellUsageData = new Dictionary<ESpellType, bool>();

			public string ProfileName { get; }

			public ProfileInfo(string profileName)
			{
				ProfileName = profileName;
			}
		}

		[Serializable]
		public class AchievementInfo
		{
			public string Event;
			public bool IsComplete;
			public int CurrentCount;
		}

		[Serializable]
		public class Settings
		{
			public List<ProfileInfo> AchievementData = new List<ProfileInfo>();
		}

		/// <summary>
		/// Configured achievements keyed by Event, filled once in Initialize and used to reject
		/// events no asset defines.
		/// </summary>
		public readonly Dictionary<string, Achievement> _achievementsDictionary = new Dictionary<string, Achievement>();
		private readonly Achievement[] _achievements;
		private readonly ISaveManager _saveManager;
		private readonly Settings _settings;
		private readonly SignalBus _signalBus;

		public AchievementManager(ISaveManager saveManager, SignalBus signalBus, Achievement[] achievements)
		{
			_saveManager = saveManager;
			_signalBus = signalBus;
			_achievements = achievements;
			
			// With no active storage the manager starts from empty settings, and the
			// null-conditional saves write nothing.
			_settings = _saveManager.GetActiveStorage()?.GetAchievementsSettings() ?? new Settings();

			_signalBus.Subscribe<AchievementProgressedSignal>(AchievementIncrease);
			_signalBus.Subscribe<UpdateProfileBackSignal>(OnProfileChanged);
			Initialize();
		}

		public void Dispose()
		{
			_saveManager.GetActiveStorage()?.SetAchievementsSettings(_settings);
			_signalBus.Unsubscribe<AchievementProgressedSignal>(AchievementIncrease);
		}

		/// <summary>
		/// Makes sure the active profile exists and has a SpellUsageData key for every ESpellType,
		/// adding missing ones as false and keeping existing flags. SetSpellUsage indexes those
		/// keys directly, so it relies on this having run for the current profile.
		/// </summary>
		private void OnProfileChanged()
		{
			var profileName = _saveManager.GetActiveStorageReference()?.DisplayName;
			var currentProfile = GetProfileInfo(profileName);
			foreach (ESpellType spellType in Enum.GetValues(typeof(ESpellType)))
			{
				if (!currentProfile.SpellUsageData.ContainsKey(spellType))
				{
					currentProfile.SpellUsageData.Add(spellType, false);
				}
			}
		}

		private void Initialize()
		{
			var profileName = _saveManager.GetActiveStorageReference()?.DisplayName;
			var profileInfo = GetProfileInfo(profileName);
			foreach (var achieve in _achievements)
			{
				CheckAchieveInData(achieve.Event, profileInfo);
				// Dictionary.Add throws if two configured assets share the same Event string.
				_achievementsDictionary.Add(achieve.Event, achieve);
			}

			OnProfileChanged();
		}

		private void AchievementIncrease(AchievementProgressedSignal x)
		{
			if (!_achievementsDictionary.ContainsKey(x.Event)) return;
		
			var profileName = _saveManager.GetActiveStorageReference().DisplayName;
			if (IsAchievementUnlocked(_achievementsDictionary[x.Event],profileName)) return;
		
			
			IncreaseCounter(_achievementsDictionary[x.Event], profileName, x.Count);
		}

		private void IncreaseCounter(Achievement achieve, string profileName, int count)
		{
			var profileType = GetProfileInfo(profileName) ?? new ProfileInfo(profileName);
		
			CheckAchieveInData(achieve.Event, profileType);
			profileType.AchievementData[achieve.Event].CurrentCount += count;

			// Example: with GoalCount 5 and a stored count of 3, a signal with Count 4 makes it 7,
			// which reaches the goal, so the entry is unlocked and its stored count becomes 5.
			if (profileType.AchievementData[achieve.Event].CurrentCount >= achieve.GoalCount)
			{
				SetAchievementUnlocked(_achievementsDictionary[achieve.Event], profileName);
			}
		
			// Saves even when the goal is not reached, so partial progress persists.
			_saveManager.GetActiveStorage().SetAchievementsSettings(_settings);
		}

		/// <summary>
		/// Also creates a zeroed entry for the event if the profile lacks one, so a read can add
		/// data and trigger a save.
		/// </summary>
		public bool IsAchievementUnlocked(Achievement achieve, string profileName)
		{
			var profileType = GetProfileInfo(profileName) ?? new ProfileInfo(profileName);
		
			CheckAchieveInData(achieve.Event, profileType);

			return profileType.AchievementData[achieve.Event].IsComplete;
		}
		
		public bool IsAchievementUnlocked(string achieve, string profileName)
		{
			var profileType = GetProfileInfo(profileName) ?? new ProfileInfo(profileName);
		
			CheckAchieveInData(achieve, profileType);

			return profileType.AchievementData[achieve].IsComplete;
		}

		/// <summary>
		/// Matches by exact name and first appends an empty profile if none matches, so the second
		/// Find returns an entry and looking up a new name grows the saved list.
		/// </summary>
		public ProfileInfo GetProfileInfo(string profileName)
		{
			if (_settings.AchievementData.Find(x => x.ProfileName == profileName) == null)
			{
				_settings.AchievementData.Add(new ProfileInfo(profileName));
			}
		
			return _settings.AchievementData.Find(x => x.ProfileName == profileName);
		
		}

		/// <summary>
		/// Leaves existing progress untouched; only a missing event gets a zeroed entry, followed
		/// by a save.
		/// </summary>
		public void CheckAchieveInData(string achieve, ProfileInfo profileInfo)
		{
			if (profileInfo.AchievementData.ContainsKey(achieve)) return;
		
			profileInfo.AchievementData[achieve] = new AchievementInfo
			{
				CurrentCount = 0,
				Event = achieve,
				IsComplete = false
			};
		
			_saveManager.GetActiveStorage()?.SetAchievementsSettings(_settings);
		}

		/// <summary>
		/// An existing entry for the event is replaced by a complete one whose count equals the
		/// goal. The unlocked signal, the triumph check and the save then follow in that order.
		/// </summary>
		public void SetAchievementUnlocked(Achievement ev, string profileName)
		{
			var profileType = GetProfileInfo(profileName) ?? new ProfileInfo(profileName);
			if (profileType.AchievementData.ContainsKey(ev.Event))
			{
				profileType.AchievementData[ev.Event] = new AchievementInfo
				{
					Event = ev.Event,
					CurrentCount = ev.GoalCount,
					IsComplete = true
				};
			}
			else
			{
				profileType.AchievementData[ev.Event] = new AchievementInfo
				{
					Event = ev.Event,
					CurrentCount = 0,
					IsComplete = false
				};
				_settings.AchievementData.Add(profileType);
			}

			_signalBus.Fire(new AchievementUnlockedSignal() {Event = ev.Event});
			
			CheckTriumphAchievement(profileName);

			_saveManager.GetActiveStorage().SetAchievementsSettings(_settings);
		}

		/// <summary>
		/// Counts entries marked complete; a profile with no data gives 0.
		/// </summary>
		public int GetUnlockedAchievementsCount(string profileName)
		{
			var profileType = GetProfileInfo(profileName);
			var list = new ArrayList();
			if (profileType == null)
			{
				return list.Count;
			}
			
			foreach (var achieve in profileType.AchievementData.Where(profile => profile.Value.IsComplete))
			{
				list.Add(achieve);
			}
			
			return list.Count;
		}

		public void SetSpellUsage(ESpellType spellType)
		{
			var profileName = _saveManager.GetActiveStorageReference().DisplayName;
			var profileType = GetProfileInfo(profileName) ?? new ProfileInfo(profileName);
			
			if (!profileType.SpellUsageData[spellType])
			{
				profileType.SpellUsageData[spellType] = true;
			}

			_saveManager.GetActiveStorage().SetAchievementsSettings(_settings);
		}

		/// <summary>
		/// True only if every recorded spell flag for the active profile is true; with no flags
		/// recorded the loop never runs and the result is true.
		/// </summary>
		public bool IsAllSpellUsed()
		{
			var profileName = _saveManager.GetActiveStorageReference().DisplayName;
			var profileInfo = GetProfileInfo(profileName);
			if (profileInfo == null)
			{
				profileInfo = new ProfileInfo(profileName);
			}
			
			var result = true;
			
			foreach (var spell in profileInfo.SpellUsageData)
			{
				result = result && spell.Value;
			}

			return result;
		}

		/// <summary>
		/// Raises a "triumph" progress signal when exactly one configured achievement is still
		/// locked, e.g. 9 of 10 unlocked. AchievementIncrease then handles it only if a configured
		/// asset uses that Event.
		/// </summary>
		public void CheckTriumphAchievement(string profileName)
		{
			var counter = 0;
			foreach (var achieve in _achievementsDictionary)
			{
				if (IsAchievementUnlocked(achieve.Value, profileName))
				{
					counter++;
				}
			}
			
			if (counter == _achievementsDictionary.Count - 1)
			{
				_signalBus.Fire(new AchievementProgressedSignal() {Count = 1, Event = "triumph"});
			}
		}
	}
}
