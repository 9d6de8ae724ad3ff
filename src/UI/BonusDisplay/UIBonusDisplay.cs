/*
 * Builds one slot per bonus once level settings are initialized, then shows, hides or looks up
 * those slots by bonus type. Zenject first calls Construct to inject dependencies. Initialize then
 * creates the slot dictionary and subscribes to signals. OnLevelSettingsInitialized fills the
 * dictionary through the slot factory and announces the display with BonusDisplayRegisterSignal.
 */
using System.Collections.Generic;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.UI.Windows.TutorialWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.BonusDisplay
{
	/// <summary>
	/// Signal payload: Enabled true shows the slot for BonusType and false hides it; types with no
	/// slot are ignored.
	/// </summary>
	public class ToggleBonusSlotSignal
	{
		public BonusType BonusType;
		public bool Enabled;
	}

	public class UIBonusDisplay : MonoBehaviour, IInitializable
	{
		#region Variables

		private UIBonusDisplaySlot.Factory _bonusDisplaySlotFactory;
		private	BonusManager               _bonusManager;
		private	bool                       _disposed;
		private RectTransform              _rectTransform;
		
		/// <summary>
		/// Keyed by each bonus's Settings.Type, so there is at most one slot per type; it is filled
		/// only in CreateUIBonus and emptied on destroy.
		/// </summary>
		private Dictionary<BonusType, UIBonusDisplaySlot> _listBonusSlot;

		private SignalBus _signalBus;
		private LevelSettingsManager _levelSettingsManager;

		#endregion

		#region Interface implimentation

		public void Initialize()
		{
			_listBonusSlot = new Dictionary<BonusType, UIBonusDisplaySlot>();

			_signalBus.Subscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
			_signalBus.Subscribe<ToggleBonusSlotSignal>(OnToggleBonusSlotSignal);
		}

		private void OnToggleBonusSlotSignal(ToggleBonusSlotSignal obj)
		{
			if (obj.Enabled)
			{
				ActivateBonusSlot(obj.BonusType);
			}
			else
			{
				DeactivateBonusSlot(obj.BonusType);
			}
		}

		#endregion

		#region construct

		[Inject]
		public void Construct(UIBonusDisplaySlot.Factory bonusDisplaySlotFactory, BonusManager bonusManager, SignalBus signalBus, RectTransform rectTransform, LevelSettingsManager levelSettingsManager)
		{
			_bonusManager = bonusManager;
			_bonusDisplaySlotFactory = bonusDisplaySlotFactory;
			_rectTransform = rectTransform;
			_levelSettingsManager = levelSettingsManager;
			_signalBus = signalBus;
		}

		#endregion

		#region signals

		public void OnLevelSettingsInitialized(LevelSettingsInitializedSignal signal)
		{
			foreach (var bonus in _bonusManager.GetBonuses())
			{
				CreateUIBonus(bonus);
			}
			// Fired only after every slot exists, so receivers can look up slot positions right
			// away.
			_signalBus.Fire(new BonusDisplayRegisterSignal {UIBonusDisplay = this});
		}

		#endregion


		public Transform GetBonusSlotPosition(BonusType type)
		{
			if (_listBonusSlot.ContainsKey(type))
			{
				return _listBonusSlot[type].transform;
			}

			// Unknown types get the whole display's RectTransform, so callers still receive a
			// position.
			return _rectTransform;
		}

		public UIBonusDisplaySlot GetBonusSlot(BonusType type)
		{
			if (_listBonusSlot.ContainsKey(type))
			{
				return _listBonusSlot[type];
			}

			return null;
		}

		private void CreateUIBonus(IBonus bonus)
		{
			UIBonusDisplaySlot bonusUi = _bonusDisplaySlotFactory.Create(bonus);
			// Dictionary.Add throws if two bonuses report the same type.
			_listBonusSlot.Add(bonus.Settings.Type, bonusUi);

			// A slot whose bonus unlocks exactly on the current level starts hidden. With current
			// level 5 and UnlockLevel 5 the slot is created inactive, while UnlockLevel 4 or 6
			// leaves it visible; ActivateBonusSlot can show it later.
			if (_levelSettingsManager.GetCurrentLevel() == bonus.BalanceSettings.UnlockLevel)
			{
				bonusUi.gameObject.SetActive(false);
			}
		}

		public void ActivateBonusSlot(BonusType type)
		{
			if (_listBonusSlot.ContainsKey(type))
			{
				_listBonusSlot[type].gameObject.SetActive(true);
			}
		}

		public void DeactivateBonusSlot(BonusType type)
		{
			if (_listBonusSlot.ContainsKey(type))
			{
				_listBonusSlot[type].gameObject.SetActive(false);
			}
		}

		#region Unregister building events

		private void OnDestroy()
		{
			_disposed = true;
			// After clearing, GetBonusSlot returns null and GetBonusSlotPosition returns the
			// fallback transform.
			_listBonusSlot.Clear();
		}

		#endregion
	}
}
