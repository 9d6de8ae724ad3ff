/*
 * Shows the promo button only once promos are ready. Construct hides it, shows it at once if the
 * service already reports ready, and otherwise waits for PromoLoadedSignal. The label comes from
 * the localization key made of the prefix plus "header", and a click opens the promo games window.
 * Visibility goes through the CanvasGroup, so the object stays active while hidden.
 */
using Game.Managers.PromoSeviceManager;
using Game.UI.Windows;
using Game.UI.Windows.Promo;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Game.Systems.LocalizationSystem;

namespace Game.UI.Buttons.Promo
{
    public class UIPromoButton : MonoBehaviour
    {
        private CanvasGroup _canvasGroup;

        [SerializeField] private Text _buttonText;
        /// <summary>
        /// Combined with "header" this forms the key ui.window.promo.header.
        /// </summary>
        private string _localizationPrefix = "ui.window.promo.";

        private SignalBus _signalBus;
        private WindowManager _windowManager;

        private LocalizationSystem _localizationSystem;

        private RectTransform _rectTransform;

        [Inject]
        public void Construct(
            SignalBus signalBus,
            WindowManager windowManager,
            PromoServiceManager promoServiceManager,
            LocalizationSystem localizationSystem)
        {
            _localizationSystem = localizationSystem;
            _windowManager = windowManager;
            _signalBus = signalBus;

            // The CanvasGroup must sit on this same object, because Hide and Show use it directly.
            _canvasGroup = GetComponent<CanvasGroup>();
            _rectTransform = GetComponent<RectTransform>();

            Hide();

            if (promoServiceManager.isReady)
            {
                Show();
            }

            _buttonText.text = _localizationSystem._($"{_localizationPrefix}header");

            _signalBus.Subscribe<PromoLoadedSignal>(PromoInit);
            
            GetComponent<Button>().onClick.AddListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            _windowManager.Show<PromoGamesWindow>();
        }

        public void PromoInit()
        {
            Show();
        }

        private void Hide()
        {
            // Zero alpha with raycasts and interaction off leaves the button invisible and
            // unclickable without disabling it.
            _canvasGroup.alpha = 0;
            _canvasGroup.blocksRaycasts = false;
            _canvasGroup.interactable = false;
        }

        private void Show()
        {
            _canvasGroup.alpha = 1;
            _canvasGroup.blocksRaycasts = true;
            _canvasGroup.interactable = true;
        }
    }
}
