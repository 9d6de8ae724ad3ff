/*
 * Fills one bonus row of a pack. The icon is loaded asynchronously by the bonus type name plus
 * "Market" and is set when the callback arrives. The label shows the count, so Count 3 gives "X
 * 3".
 */
#region

using Game.Managers.BonusManager;
using Game.Systems.PremiumMarket;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Debug = UnityEngine.Debug;

#endregion

namespace Game.UI.Windows.PremiumMarketWindow
{
	public class PremiumMarketItemBonus : MonoBehaviour
	{
		public class Factory : PlaceholderFactory<PremiumBonusSubProduct, PremiumMarketItemBonus>
		{
		}

		[SerializeField] private Image _icon;
		[SerializeField] private Text  _text;
		
		[InjectAttribute]
		public void Construct(PremiumBonusSubProduct subProduct, IUIIconLocator iconLocator, BonusManager bonusManager)
		{
			
			iconLocator.GetIconToStringAsync($"{subProduct.BonusType}Market", x => _icon.sprite = x);
			_text.text = $"X {subProduct.Count}";
		}

	}
}
