/*
 * Represents one market tab button with its content panel. Construct subscribes to language
 * changes, routes clicks to ClickCallback and hides the active highlight. The controller that owns
 * the tabs decides the selection and calls Toggle.
 */
#region

using System;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Systems.LocalizationSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

#endregion

namespace Game.UI.Windows.PremiumMarketWindow
{
	public class PremiumMarketTab : MonoBehaviour
	{
		private readonly string _local = "ui.market.tab.";
		
		[SerializeField] private EPremiumMarketType _type;
		[SerializeField] private GameObject        _content;
		[SerializeField] private Button            _button;
		[SerializeField] private Image             _activateBack;
		[SerializeField] private TextMeshProUGUI   _text;
		
		public Action<EPremiumMarketType> ClickCallback;
		private LocalizationSystem _localizationSystem;
		private SignalBus _signalBus;

		[InjectAttribute]
		public void Construct(SignalBus signalBus, LocalizationSystem localizationSystem)
		{
			_signalBus = signalBus;
			_localizationSystem = localizationSystem;

			_signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalize);
			
			_button.onClick.AddListener(Click);
			_activateBack.gameObject.SetActive(false);
			
			OnLocalize();
		}
		
		public EPremiumMarketType GetPremiumMarketType()
		{
			return _type;
		}

		/// <summary>
		/// Shows or hides both the content and the highlight. Only turning a tab on fires the click
		/// sound; turning it off is silent.
		/// </summary>
		public void Toggle(bool flag)
		{
			_content.SetActive(flag);
			_activateBack.gameObject.SetActive(flag);
			if (flag)
			{
				_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
			}
		}

		public void Click()
		{
			ClickCallback?.Invoke(_type);
		}

		private void OnLocalize()
		{
			// The key is the prefix plus the type name, lowercased, so HardGems gives
			// ui.market.tab.hardgems.
			_text.text = _localizationSystem._($"{_local}{_type}".ToLower());
		}
		
		private void OnDestroy()
		{
			_button.onClick.RemoveListener(Click);
			_signalBus?.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
		}
	}
}
