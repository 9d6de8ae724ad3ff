/*
 * Rating prompt window: it registers with the scene's WindowManager, starts hidden, and fades a
 * CanvasGroup in on Show and out on Hide. Star buttons set the score, which is 5 on every open;
 * the rate button sends that score to analytics, marks rating done in RateManager and, half a
 * second later, opens a thanks message through the global window manager. The later button only
 * hides the window, also marking rating done when the never toggle is on. Header and toggle texts
 * are refreshed on each localization change.
 */
using System;
using System.Collections;
using DG.Tweening;
using Game.Helpers;
using Game.Managers.AsyncManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.RateManager;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.RateWindow
{
    public class RateWindow : MonoBehaviour, IWindow, IInitializable
    {
        /// <summary>
        /// Added at injection rather than serialized, so Construct must run before Show, Hide or
        /// IsShowing use it.
        /// </summary>
        private CanvasGroup _canvasGroup;
        private RateWindowParams _currentParam;
        private IGameAnalyticsGroup _gameAnalyticsGroup;
        private WindowManager _globalWindowManager;
        [SerializeField] private Text _headerTextField;
        [SerializeField] private RateStarButton[] _starButtons;
        [SerializeField] private Button _laterButton;
        private LocalizationSystem _localizationSystem;
        [SerializeField] private Text _neverText;
        [SerializeField] private Toggle _neverToggle;
        [SerializeField] private Button _rateButton;
        private RateManager _rateManager;
        private SignalBus _signalBus;
        private WindowManager _windowManager;
        private AsyncManager _asyncManager;
        
        /// <summary>
        /// Deactivates the GameObject when the container initializes, so the window stays closed
        /// until Show.
        /// </summary>
        public void Initialize()
        {
            gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Resets the never-toggle and lights every star on each open, with the score they show.
        /// </summary>
        public void Show(params object[] args)
        {
            _neverToggle.isOn = false;
            _starButtons.ForEach(x => x.Activate());
            _currentRate = 5;
            // Completing running tweens first makes a half-finished Hide run its deactivation now,
            // before the window is reactivated, instead of hiding it after it reopens.
            DOTween.Complete(_canvasGroup);
            DOTween.Complete(transform);
            gameObject.SetActive(true);
            
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            
            _canvasGroup.DOFade(1, .2f);
        }

        public void Hide()
        {
            DOTween.Complete(_canvasGroup);
            _canvasGroup.DOFade(0, .2f).OnComplete(() =>
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
                gameObject.SetActive(false);
            });
        }
        
        private void TapOnStar(int index)
        {
            _rateButton.interactable = true;
            
            for (var i = 0; i < _starButtons.Length; i++)
            {
                // Stars below the tapped one-based index light up, e.g. tapping the third star
                // (index 3) lights stars 0 to 2, clears the rest and sets the score to 3.
                if (i < index)
                {
                    _starButtons[i].Activate();
                }
                else
                {
                    _starButtons[i].Deactivate();
                }
            }

            _currentRate = index;
        }
        
        private int _currentRate = 5;

        public bool IsShowing()
        {
            // Interactable doubles as the open flag: true from Show until Hide's fade-out
            // completes.
            return _canvasGroup.interactable;
        }
        
        [Inject]
        public void Construct(WindowManager windowManager, WindowManager globalWindowManager,
            SignalBus signalBus, RateManager rateManager, LocalizationSystem localizationSystem,
            IGameAnalyticsGroup gameAnalyticsGroup, AsyncManager asyncManager)
        {
            _asyncManager = asyncManager;
            _globalWindowManager = globalWindowManager;
            _gameAnalyticsGroup = gameAnalyticsGroup;
            _signalBus = signalBus;
            _localizationSystem = localizationSystem;
            _windowManager = windowManager;
            _rateManager = rateManager;
            
            // Starts invisible and non-blocking so the window neither shows nor catches clicks
            // before Show.
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            
           _windowManager.RegisterWindow(this);
            
            _rateButton.onClick.AddListener(OnRateButton);
            _rateButton.onClick.AddListener(() =>
            {
                _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });

            _laterButton.onClick.AddListener(OnLaterButton);
            _laterButton.onClick.AddListener(() =>
            {
                _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            
            for (var i = 0; i < _starButtons.Length; i++)
            {
                // A fresh one-based local per iteration, so each star's listener keeps its own
                // index rather than sharing the loop variable.
                var index = i + 1;
                _starButtons[i].GetButton().onClick.AddListener(() => TapOnStar(index));
            }

            _signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
            
            // Applied once now, since the subscription only reacts to later changes.
            Localize();
        }

        private void OnRateButton()
        {
            _windowManager.Hide(this);
            _gameAnalyticsGroup.Rate(_currentRate);
            _rateManager.Rated();

            OnRateWindowClosed();
        }

        private void OnRateWindowClosed()
        {
            // Runs on _asyncManager because Hide's 0.2 second fade deactivates this GameObject,
            // which would stop a coroutine started on it before the 0.5 second wait ends.
            _asyncManager.StartCoroutine(WaitBeforeReturn(0.5f, () =>
            {
               _globalWindowManager.Show<ErrorWindow>("rate.thanks", "rate.infotext");
            }));
        }

        private IEnumerator WaitBeforeReturn(float delay, Action callback)
        {
            yield return new WaitForSeconds(delay);
            
            callback();
        }

        private void OnBadRate()
        {
            _windowManager.Hide(this);
            _rateManager.Rated();
        }

        /// <summary>
        /// Localization keys are this prefix followed by header or never.
        /// </summary>
        private readonly string _localKitPreffyx = "ui.window.rate.";
        
        private void OnLaterButton()
        {
            _windowManager.Hide(this);

            if (_neverToggle.isOn)
            {
                _rateManager.Rated();
            }
        }

        private void Localize()
        {
            _headerTextField.text = _localizationSystem._($"{_localKitPreffyx}header");
            _neverText.text = _localizationSystem._($"{_localKitPreffyx}never");
        }

        private void OnDestroy()
        {
            // RemoveAllListeners also drops the sound lambdas, which have no stored reference to
            // remove them by.
            _rateButton.onClick.RemoveAllListeners();
            _laterButton.onClick.RemoveAllListeners();
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
        }
    }
}
