/*
 * Shows a panel of promoted game links. Construct hides it and registers it with the window
 * manager. Show fills the link buttons from the promo service's loaded game definitions and fades
 * the panel in, and Hide fades it out. The CanvasGroup holds visibility, and its interactable flag
 * also serves as the showing state, so Construct must run before Show, Hide or IsShowing.
 */
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.PromoSeviceManager;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.Promo
{
    public class PromoGamesWindow : MonoBehaviour, IWindow
    {
        [SerializeField] 
        private Text _headerText;  

        private LocalizationSystem _localizationSystem;
        
        [SerializeField]
        private Button _exitButton = default;

        [SerializeField] private UiPromoGameLinkButton[] _buttons;
        private SignalBus _signalBus;

        private CanvasGroup _canvasGroup;

        private WindowManager _windowManager;

        /// <summary>
        /// A key suffix is appended to this prefix to form localization keys, e.g.
        /// "ui.window.promo.header".
        /// </summary>
        private string _localizationPrefix = "ui.window.promo.";
        private PromoServiceManager _promoServiceManager;
        
        [Inject]
        void Construct(SignalBus signalBus, PromoServiceManager promoServiceManager, WindowManager windowManager, LocalizationSystem localizationSystem)
        {
            _signalBus = signalBus;
            _promoServiceManager = promoServiceManager;
            _windowManager = windowManager;
            _localizationSystem = localizationSystem;
            
            // This uses GetComponent, not AddComponent, so the prefab must already carry a
            // CanvasGroup or this line and every later use of the group fail.
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = _canvasGroup.blocksRaycasts = false;
            
            _exitButton.onClick.AddListener(OnExitClick);
            _exitButton.onClick.AddListener(() =>
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));
            
            _windowManager.RegisterWindow(this);
			gameObject.SetActive(false);

			Initialize();
        }

        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        public void Show(params object[] args)
        {
            // When the service is not ready, the buttons keep whatever texture, link and
            // visibility they had after the last Show.
            if (_promoServiceManager.isReady)
            {
                var loadedGames = _promoServiceManager.gameDefinitions;

                // Buttons are filled in order and the extra ones hidden. With 4 buttons and 2
                // loaded games, buttons 0 and 1 get a texture and link and buttons 2 and 3 are
                // deactivated. Games beyond the button count are not shown.
                for (int i = 0; i < _buttons.Length; i++)
                {
                    if (i < loadedGames.Length)
                    {
                        _buttons[i].gameObject.SetActive(true);
                        _buttons[i].SetupTexture(loadedGames[i].loadedTexture);
                        _buttons[i].url = loadedGames[i].link;
                    }
                    else
                    {
                        _buttons[i].gameObject.SetActive(false);
                    }
                }
            }
            
            _signalBus.Fire(new InputWindowsSignal { IsWindowOpen = true });
            
            // Completing any running fade first means a Hide still in progress runs its
            // OnComplete, which deactivates the object, before this call reactivates it. The new
            // fade then starts from alpha 0.
            DOTween.Complete(_canvasGroup);
            DOTween.Complete(transform);
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            
            _canvasGroup
                .DOFade(1.0f, 0.2f);
            
            Localize();
        }
        private void Localize()
        {
            _headerText.text = _localizationSystem._($"{_localizationPrefix}header");
        }

        public void Hide()
        {
            DOTween.Complete(_canvasGroup);
            _canvasGroup
                .DOFade(0.0f, 0.2f)
                .OnComplete(() =>
                {
                    _canvasGroup.interactable = false;
                    _canvasGroup.blocksRaycasts = false;
                    gameObject.SetActive(false);
                });
        }

        private void OnExitClick()
        {
            _windowManager.Hide(this);
        }

        public bool IsShowing()
        {
            // This stays true through the 0.2 s fade-out and turns false only when Hide's tween
            // completes.
            return _canvasGroup.interactable;
        }
    }
}
