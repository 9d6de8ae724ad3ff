/*
 * Builds one pack view and the factories for its detail rows. The product is bound first so
 * PremiumMarketItemPack receives it. The pack prefab is then instantiated as a single instance
 * under the scroll content of the tab named by Type. The booster, bonus and infinite-life
 * factories each create their prefab under the pack's DescriptionBox/BoosterGrid, so all rows
 * share one grid.
 */
using System;
using Game.Systems.PremiumMarket;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.PremiumMarketWindow
{
	public class PremiumMarketItemPackInstaller : Installer<PremiumMarketItemPackInstaller>
	{
		[InjectAttribute(Id = "BonusPrefab")]
		public GameObject PremiumMarketItemBonusPrefab;

		[InjectAttribute(Id = "BoosterPrefab")]
		public GameObject PremiumMarketItemBoosterPrefab;

		[InjectAttribute(Id = "InfinityLifePrefab")]
		public GameObject PremiumMarketItemInfinityLifePrefab;

		[InjectAttribute(Id = "ItemPrefab")] public GameObject PremiumMarketItemPackPrefab;

		[InjectAttribute(Optional = false)] public PremiumProduct PremiumProduct;
		[InjectAttribute]                  public EPremiumMarketType Type;

		public override void InstallBindings()
		{
			base.Container.BindInstance(PremiumProduct);
			Container.BindInterfacesAndSelfTo<PremiumMarketItemPack>().FromComponentInNewPrefab(PremiumMarketItemPackPrefab)
				.UnderTransform(x => x.Container.Resolve<PremiumMarketWindow>().transform
					.Find($"Content/TabContent/{Type}Scroll/Viewport/Content")).AsSingle();

			// The parent is resolved from the container each time a row is created, so the pack
			// must be resolvable in this container. AsSingle on the pack keeps every row under the
			// same pack.
			Container.
				BindFactory<PremiumBoosterSubProduct, PremiumMarketItemBooster, PremiumMarketItemBooster.Factory>()
				.FromComponentInNewPrefab(PremiumMarketItemBoosterPrefab)
				.UnderTransform(x => x.Container.Resolve<PremiumMarketItemPack>().transform
					.Find("DescriptionBox/BoosterGrid"))
				;
			
			Container.
				BindFactory<PremiumBonusSubProduct, PremiumMarketItemBonus, PremiumMarketItemBonus.Factory>()
				.FromComponentInNewPrefab(PremiumMarketItemBonusPrefab)
				.UnderTransform(x => x.Container.Resolve<PremiumMarketItemPack>().transform
					.Find("DescriptionBox/BoosterGrid"))
				;
			
			Container.
				BindFactory<int, PremiumMarketItemInfinityLife, PremiumMarketItemInfinityLife.Factory>()
				.FromComponentInNewPrefab(PremiumMarketItemInfinityLifePrefab)
				.UnderTransform(x => x.Container.Resolve<PremiumMarketItemPack>().transform
					.Find("DescriptionBox/BoosterGrid"))
			;
		}
	}
}
