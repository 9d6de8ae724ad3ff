/*
 * Two-tab variant that stays active only with exactly two tabs. When the requested type has no
 * tab, the first tab is shown while the block layer still receives the requested type.
 */
using System.Linq;
using Game.Helpers;

namespace Game.UI.Windows.PremiumMarketWindow
{
	public class PremiumMarketTwoTabController : PremiumMarketTabController
	{
		public override void Init()
		{
			gameObject.SetActive(_premiumTabs.Length == 2);			
		}

		public override void SelectTab(EPremiumMarketType type)
		{
			if (_premiumTabs.Any(x => x.GetPremiumMarketType() == type))
			{
				base.SelectTab(type);
				return;
			}

			_premiumTabs.ForEach(x => x.Toggle(false));
			_premiumTabs[0].Toggle(true);
			_blockLayer.SelectClick(type);
		}
	}
}
