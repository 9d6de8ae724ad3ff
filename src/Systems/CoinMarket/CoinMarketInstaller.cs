/*
 * Installer asset, created from the editor menu, that holds the coin prices and product tables and
 * binds them into the container for CoinMarket only.
 */
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.CoinMarket
{
	[CreateAssetMenu(fileName = "CoinMarketInstaller", menuName = "Installers/CoinMarketInstaller")]
	public class CoinMarketInstaller : ScriptableObjectInstaller<CoinMarketInstaller>
	{
		public CoinBoosterProduct[] CoinBoosterProducts;
		public CoinBonusProduct[] CointBonusProducts;

		public int PricePerOneLife = 50;
	
		public int FailFirstAdditionalTime = 100;
		public int FailSecondAdditionalTime = 300;
		public override void InstallBindings()
		{
			// The ids match the Inject(Id = ...) attributes on CoinMarket's constructor
			// parameters. WhenInjectedInto keeps these plain ints from being supplied to any other
			// class.
			Container.BindInstance(PricePerOneLife).WithId("Life").WhenInjectedInto<CoinMarket>();
			Container.BindInstance(FailFirstAdditionalTime).WithId("FailFirst").WhenInjectedInto<CoinMarket>();
			Container.BindInstance(FailSecondAdditionalTime).WithId("FailSecond").WhenInjectedInto<CoinMarket>();
			Container.BindInstance(CoinBoosterProducts).WhenInjectedInto<CoinMarket>();
			Container.BindInstance(CointBonusProducts).WhenInjectedInto<CoinMarket>();
			// One shared instance, reachable through each of its interfaces and its own type,
			// created when the container starts rather than on first request.
			Container.BindInterfacesAndSelfTo<CoinMarket>().AsSingle().NonLazy();
		}
	}

	/// <summary>
	/// Serializable, so the product arrays can be edited in the inspector on the installer asset.
	/// </summary>
	[System.Serializable]
	public class CoinBoosterProduct
	{
		public BoosterType BoosterType;
		public int Price;
		public int Count;
	}
	
	[System.Serializable]
	public class CoinBonusProduct
	{
		public BonusType BonusType;
		public int Price;
		public int Count;
	}
}
