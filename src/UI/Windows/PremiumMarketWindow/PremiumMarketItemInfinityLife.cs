/*
 * Shows a pack's infinite-life duration by passing the hour count, as text, to the localized
 * template ui.market.infinity_life_template; 24 hours is passed as "24".
 */
#region

using Game.Systems.LocalizationSystem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Debug = UnityEngine.Debug;

#endregion

namespace Game.UI.Windows.PremiumMarketWindow
{
	public class PremiumMarketItemInfinityLife : MonoBehaviour
	{
		public class Factory : PlaceholderFactory<int, PremiumMarketItemInfinityLife>
		{
		}

		[SerializeField] private Text _text;

		[InjectAttribute]
		public void Construct(int lifeHours, LocalizationSystem localizationSystem)
		{
			_text.text = string.Format(localizationSystem._("ui.market.infinity_life_template", lifeHours.ToString()));
		}
	}
}
