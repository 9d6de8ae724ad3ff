/*
 * Sells extra level time, lives, bonuses and boosters for coins. Each purchase method gets its
 * price from the matching getter and checks the balance with CoinManager.HasCount. Only when the
 * balance suffices does it report the purchase to analytics, then deduct the coins and return
 * true. Otherwise it returns false and changes nothing. None of these methods hands out the item
 * itself; they only charge coins and report analytics.
 */
using System.Linq;
using Game.Interfaces;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.CoinManager;
using Game.Managers.GameManager;
using Game.Managers.LifesManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using Zenject;

namespace Game.Systems.CoinMarket
{
	public class CoinMarket : ILifeMarket, UI.Windows.FailPromoWindow.ILevelTimeMarket
	{
		private readonly AnalyticsGlobalContext _analyticsGlobalContext;
		/// <summary>
		/// Resolved only when Value is first read, inside PurchaseLife.
		/// </summary>
		private readonly LazyInject<LifesManager> _lifeManager;
		private readonly CoinBonusProduct[] _coinBonusProducts;
		private readonly CoinBoosterProduct[] _coinBoosterProducts;
		private readonly CoinManager _coinManager;
		private readonly int _failFirstAdditionalTime;
		private readonly int _failSecondAdditionalTime;
		private readonly IGameAnalyticsGroup _gameAnalyticsGroup;
		private readonly GameManager _gameManager;
		private readonly int _pricePerOneLife;
		private readonly ISaveManager _saveManager;

		public CoinMarket(CoinManager coinManager, CoinBoosterProduct[] coinBoosterProducts, CoinBonusProduct[] coinBonusProducts,
			[Inject(Id = "Life")] int pricePerOneLife,
			[Inject(Id = "FailFirst")]int failFirstAdditionalTime, [Inject(Id = "FailSecond")] int failSecondAdditionalTime, IGameAnalyticsGroup gameAnalyticsGroup, ISaveManager saveManager, GameManager gameManager, AnalyticsGlobalContext analyticsGlobalContext, LazyInject<LifesManager> lifeManager)
		{
			_coinManager = coinManager;
			_coinBoosterProducts = coinBoosterProducts;
			_coinBonusProducts = coinBonusProducts;
			_pricePerOneLife = pricePerOneLife;
			_failFirstAdditionalTime = failFirstAdditionalTime;
			_failSecondAdditionalTime = failSecondAdditionalTime;
			_gameAnalyticsGroup = gameAnalyticsGroup;
			_saveManager = saveManager;
			_gameManager = gameManager;
			_analyticsGlobalContext = analyticsGlobalContext;
			_lifeManager = lifeManager;
		}

		/// <summary>
		/// The first try costs the first amount, and each later try adds the second amount once per
		/// previous try. With the installer defaults of 100 and 300: try 1 costs 100, try 2 costs
		/// 400, try 3 costs 700.
		/// </summary>
		public int GetAdditionalLevelTimePrice(int tryNumber)
		{
			if (tryNumber == 1)
				return _failFirstAdditionalTime;
			return _failFirstAdditionalTime + _failSecondAdditionalTime * (tryNumber - 1);
		}

		public bool PurchaseAdditionalLevelTime(int tryNumber)
		{
			var price = GetAdditionalLevelTimePrice(tryNumber);
			if (_coinManager.HasCount(price))
			{
				// Extra time is logged as bought (one unit at this price) and as spent in the same
				// step, before the coins are deducted.
				_gameAnalyticsGroup.ItemPurchase(EAnalyticsItemType.BoostExtraTime, 1, price);
				_gameAnalyticsGroup.ItemSpent(EAnalyticsItemType.BoostExtraTime);
				_coinManager.Decrease(price);
				return true;
			}

			return false;
		}

		/// <summary>
		/// The current life count and time are ignored, so every life costs the same flat price.
		/// </summary>
		public int GetLifePrice(int currentCountLife, float currentTime)
		{
			return _pricePerOneLife;
		}

		public bool PurchaseLife(int currentCountLife, float currentTime)
		{
			var price = GetLifePrice(currentCountLife, currentTime);
			if (_coinManager.HasCount(price))
			{
				// The count reported to analytics is LifesManager.NotEnoughLife, not a fixed 1.
				_gameAnalyticsGroup.ItemPurchase(EAnalyticsItemType.LifeRestore, _lifeManager.Value.NotEnoughLife, price);
				_gameAnalyticsGroup.PurchaseLife(_lifeManager.Value.CurrentLastTime, price);
				_coinManager.Decrease(price);
				return true;
			}

			return false;
		}

		public CoinBonusProduct GetBonusProduct(BonusType bonusType)
		{
			// If several products share a type, the first match wins. First throws
			// InvalidOperationException when nothing matches, so every bonus type offered for sale
			// needs a configured product.
			return _coinBonusProducts.First(x => x.BonusType == bonusType);
		}

		public bool PurchaseBonus(BonusType bonusType)
		{
			// Charges the product's configured Price and reports its Count; PurchaseBooster
			// follows the same steps.
			var product = GetBonusProduct(bonusType);
			if (_coinManager.HasCount(product.Price))
			{
				_gameAnalyticsGroup.ItemPurchase(AnalyticsHelper.ConvertType(bonusType), product.Count,
					product.Price);
				_coinManager.Decrease(product.Price);
				return true;
			}
			return false;
		}

		public CoinBoosterProduct GetBoosterProduct(BoosterType boosterType)
		{
			// Same lookup rule as GetBonusProduct: the first match wins, and a missing type
			// throws.
			return _coinBoosterProducts.First(x => x.BoosterType == boosterType);
		}

		public bool PurchaseBooster(BoosterType boosterType)
		{
			var product = GetBoosterProduct(boosterType);
			if (_coinManager.HasCount(product.Price))
			{
				_gameAnalyticsGroup.ItemPurchase(AnalyticsHelper.ConvertType(boosterType), product.Count,
					product.Price);
				_coinManager.Decrease(product.Price);
				return true;
			}
			return false;
		}
	}
}
