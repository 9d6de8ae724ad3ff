/*
 * One booster type with its player-owned count and balance data. Apply acts only after Select: it
 * reports the item as spent to analytics, decrements the count, and fires spent, count-changed and
 * applied signals in that order. It then clears the selection, so each selection uses up at most
 * one booster.
 */
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.BoosterManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using Zenject;

namespace Game.Managers.BoosterManager
{
	public class Booster : IBooster
	{
		private readonly AnalyticsGlobalContext _analyticsGlobalContext;
		private readonly IGameAnalyticsGroup _gameAnalyticsGroup;
		private readonly ISaveManager _saveManager;
		private readonly SignalBus _signalBus;
		
		/// <summary>
		/// Set by Select, cleared by Unselect or by a successful Apply; Apply does nothing while it
		/// is false.
		/// </summary>
		private bool _isSelected;

		public Booster(BoosterPlayerSettings settings, BoosterBalanceSettings balanceSettings, SignalBus signalBus, 
			IGameAnalyticsGroup gameAnalyticsGroup, ISaveManager saveManager, AnalyticsGlobalContext analyticsGlobalContext)
		{
			Settings = settings;
			BalanceSettings = balanceSettings;
			
			_signalBus = signalBus;
			_gameAnalyticsGroup = gameAnalyticsGroup;
			_saveManager = saveManager;
			_analyticsGlobalContext = analyticsGlobalContext;
		}

		public BoosterPlayerSettings Settings { get; }
		public BoosterBalanceSettings BalanceSettings { get; }

		public void Apply()
		{
			if (!_isSelected)
			{
				return;
			}

			_gameAnalyticsGroup.ItemSpent(AnalyticsHelper.ConvertType(Settings.Type));
			
			Settings.CountBooster--;

			_signalBus.Fire(new BoosterSpentSignal {BoosterType = Settings.Type});
			_signalBus.Fire(new BoosterCountChangedSignal());
			_signalBus.Fire(new BoosterAppliedSignal {BoosterType = Settings.Type});
			
			// Clearing the selection means a second Apply without a new Select does nothing.
			Unselect();
		}

		public void Select()
		{
			_isSelected = true;
		}

		public void Unselect()
		{
			_isSelected = false;
		}

		public string GetBoosterIcon()
		{
			return Settings.Icon;
		}
	}
}
