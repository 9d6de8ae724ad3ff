/*
 * Takes the prefab tagged ItemPrefab, a required product and a market type by field injection; its
 * InstallBindings registers nothing.
 */
using System;
using Game.Systems.PremiumMarket;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.PremiumMarketWindow
{
	public class PremiumMarketItemInstaller : Installer<PremiumMarketItemInstaller>
	{
		
		[InjectAttribute(Id = "ItemPrefab")] public GameObject PremiumMarketItemPrefab;

		[InjectAttribute(Optional = false)] public PremiumProduct PremiumProduct;
		[InjectAttribute] public EPremiumMarketType               Type;

		public override void InstallBindings()
		{
		}
	}
}
