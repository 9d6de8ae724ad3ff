/*
 * Promo button for the full game that also drives a sale countdown. Construct takes the
 * CanvasGroup and starts hidden, which makes the button invisible and unclickable and activates
 * the more-games button instead. Tick runs as an ITickable: it formats the time left until
 * _saleEndTime as hh:mm:ss and turns the timer object off once the remaining span has run out.
 */
using System;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows;
using Game.UI.Windows.PremiumMarketWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons.Promo
{
	public class UIFullVersionMarketButton : MonoBehaviour, ITickable
	{
		[SerializeField]
		private Text _buttonText;

		[SerializeField]
		private GameObject _timer;

		[SerializeField]
		private Text _timerText;

		[SerializeField]
		private GameObject _moreGamesButton;

		private readonly string _localizationPrefix = "ui.button.fullgame";
		private DateTime _saleEndTime;
		private TimeSpan _currentSaleTime;
		private WindowManager _windowManager;
		private LocalizationSystem _localizationSystem;
		private CanvasGroup _canvasGroup;
		private ISaveManager _saveManager;

		[Inject]
		public void Construct(ISaveManager saveManager, WindowManager windowManager, LocalizationSystem localizationSystem, SignalBus signalBus)
		{
			_saveManager = saveManager;
			_localizationSystem = localizationSystem;
			_windowManager = windowManager;
			// The CanvasGroup must be on the same GameObject, because Hide dereferences it without
			// a check.
			_canvasGroup = this.GetComponent<CanvasGroup>() as CanvasGroup;
			Hide();
		}

		private bool IsFullGameUnlocked()
		{
			return _saveManager.GetCommonStorage().GetFullGameStatus();
		}

		private void Hide()
		{
			_canvasGroup.alpha = 0;
			_canvasGroup.blocksRaycasts = false;
			_canvasGroup.interactable = false;
			if (_moreGamesButton != null)
			{
				_moreGamesButton.SetActive(true);
			}
		}

		private void OnButtonClick()
		{
			_windowManager.Show<PremiumMarketWindow>();
		}

		private TimeSpan GetSaleTime()
		{
			_currentSaleTime = _saleEndTime - DateTime.Now;
			return _currentSaleTime;
		}

		private bool IsSaleAvailable()
		{
			// The Hours, Minutes and Seconds of a TimeSpan carry the sign of the whole span, so
			// this check fails once the end time is at least one second in the past.
			return GetSaleTime().Hours >= 0 && GetSaleTime().Minutes >= 0 && GetSaleTime().Seconds >= 0;
		}

		public void Tick()
		{
			if (IsSaleAvailable())
			{
				// Each component is recomputed from DateTime.Now, and D2 pads single digits, e.g.
				// 1 h 5 min 9 s shows as "01:05:09".
				_timerText.text = String.Format("{0:D2}:{1:D2}:{2:D2}", GetSaleTime().Hours,
					GetSaleTime().Minutes, GetSaleTime().Seconds);
			}
			else
			{
				if (_timerText.gameObject.activeSelf)
				{
					_timer.SetActive(false);
				}
			}
		}
	}
}
