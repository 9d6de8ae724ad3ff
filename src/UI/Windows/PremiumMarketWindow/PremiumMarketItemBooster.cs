/*
 * Fills one booster row of a pack. The icon is requested asynchronously by the booster type name
 * plus "Market" and is assigned in the callback. The label shows the count, so Count 2 gives "X
 * 2".
 */
#region

using Game.Managers.BoosterManager;
using Game.Systems.PremiumMarket;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Debug = UnityEngine.Debug;

#endregion

namespace Game.UI.Windows.PremiumMarketWindow
{
	public class PremiumMarketItemBooster : MonoBehaviour
	{
		public class Factory : PlaceholderFactory<PremiumBoosterSubProduct, PremiumMarketItemBooster>
		{
		}

		[SerializeField] private Image _icon;
		[SerializeField] private Text  _text;
		
		[InjectAttribute]
		public void Construct(PremiumBoosterSubProduct subProduct,IUIIconLocator iconLocator ,BoosterManager boosterManager)
		{
			iconLocator.GetIconToStringAsync($"{subProduct.BoosterType}Market", x => _icon.sprite = x);
			_text.text = $"X {subProduct.Count}";
		}
	}
}
