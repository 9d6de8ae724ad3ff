/*
 * Sets up one PremiumMarketHard in its container. It binds the injected product so Construct can
 * receive it, then instantiates the prefab under the scroll content of the tab named by Type; for
 * example, HardGems gives Content/TabContent/HardGemsScroll/Viewport/Content.
 */
using System;
using Game.Systems.PremiumMarket;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.PremiumMarketWindow
{
	public class PremiumMarketHardInstaller : Installer<PremiumMarketHardInstaller>
	{
		[InjectAttribute(Id = "HardPrefab")]
		public GameObject PremiumMarketHardPrefab;

		[InjectAttribute(Optional = false)] public PremiumProduct PremiumProduct;
		[InjectAttribute] public EPremiumMarketType Type;

		public override void InstallBindings()
		{
			Container.BindInstance(PremiumProduct);
			Container.BindInterfacesAndSelfTo<PremiumMarketHard>().FromComponentInNewPrefab(PremiumMarketHardPrefab)
				.UnderTransform(x => x.Container.Resolve<PremiumMarketWindow>().transform
					.Find($"Content/TabContent/{Type}Scroll/Viewport/Content")).AsSingle();
		}
	}
}
