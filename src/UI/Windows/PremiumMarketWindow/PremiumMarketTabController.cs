/*
 * Links the injected tabs to selection. Each tab's click calls SelectTab, which turns on only the
 * tab of the chosen type and passes that type to the block layer. Init keeps this controller
 * active only when exactly three tabs were injected.
 */
#region

using Game.Helpers;
using UnityEngine;
using Zenject;

#endregion

namespace Game.UI.Windows.PremiumMarketWindow
{
	public class PremiumMarketTabController : MonoBehaviour
	{
		protected PremiumMarketBlockLayer _blockLayer;
		protected PremiumMarketTab[] _premiumTabs;
		
		[InjectAttribute]
		public void Construct(PremiumMarketTab[] tabs, PremiumMarketBlockLayer blockLayer)
		{
			_premiumTabs = tabs;
			_blockLayer     = blockLayer;

			_premiumTabs.ForEach(x => x.ClickCallback += SelectTab);
			Init();
		}
		
		public virtual void Init()
		{
			gameObject.SetActive(_premiumTabs.Length == 3);
		}

		public virtual void SelectTab(EPremiumMarketType type)
		{
			_premiumTabs.ForEach(x => x.Toggle(x.GetPremiumMarketType() == type));
			_blockLayer.SelectClick(type);
		}
	}
}
