/*
 * Variant of the buy-life window for when lives run out. It switches to its own localization keys
 * and adds a play button, which replaces the restore button when a LifesChangedSignal with a
 * positive Count arrives while the window is visible. After cancel or a purchase it returns to the
 * briefing window if the game is in the Menu state.
 */
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.LifesManager.Signals;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.PremiumMarketWindow;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Windows.BuyLifeWindow
{
    public class NotLifeWindow : BuyLifeWindow
    {
        [SerializeField]
        private Button _playButton;

        [SerializeField]
        private Text _playText;

        protected override void Init()
        {
            // This must come before base.Init, which calls Localize; set afterwards, the texts
            // would first load with the buy-life keys.
            _localKitPreffix = "ui.window.notlife.";
            base.Init();
            _playButton.onClick.AddListener(OnPlayClick);
            _playButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            // Starting state is play hidden and restore visible; Show resets the same pair because
            // OnLifesChanged may have swapped them.
            _playButton.gameObject.SetActive(false);
            _restoreButton.gameObject.SetActive(true);
        }

        protected override void Localize()
        {
            base.Localize();

            _playText.text = _localizationSystem._(_localKitPreffix + "play");
        }

        public override void Show(params object[] args)
        {
            base.Show(args);
            _playButton.gameObject.SetActive(false);
            _restoreButton.gameObject.SetActive(true);
        }

        protected override void OnCancelClick()
        {
            _windowManager.Hide(this);
            if (_gameManager.GetCurrentState() == GameState.Menu)
                _windowManager.Show<BriefingWindow.BriefingWindow>();
        }

        protected override void OnLifesChanged(LifesChangedSignal signal)
        {
            // Signals that arrive while the window is hidden are ignored, so the swap only happens
            // on screen.
            if (!IsShowing()) return;
            if (signal.Count > 0)
            {
                _playButton.gameObject.SetActive(true);
                _restoreButton.gameObject.SetActive(false);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _cancelButton.onClick.RemoveAllListeners();
        }

        protected override void OnRestoreClick()
        {
            if (!_lifesManager.IsFull)
            {
                if (Market.PurchaseLife(_lifesManager.NotEnoughLife, _lifesManager.CurrentLastTime))
                {
                    while (!_lifesManager.IsFull)
                        _lifesManager.RestoreLife();
                    _windowManager.Hide(this);
                    if (_gameManager.GetCurrentState() == GameState.Menu)
                        _windowManager.Show<BriefingWindow.BriefingWindow>();
                }
                else
                {
                    // Unlike the base window, a failed purchase opens the premium market directly,
                    // with no popup.
                    _windowManager.Show<PremiumMarketWindow.PremiumMarketWindow>(EPremiumMarketType.HardGems);
                }
            }
        }

        /// <summary>
        /// Does nothing without lives. Outside GameOver it opens the briefing window; in GameOver
        /// it changes the state to LevelLoading instead.
        /// </summary>
        private void OnPlayClick()
        {
            if (_lifesManager.IsLifes)
            {
                _windowManager.Hide(this);
                if (_gameManager.GetCurrentState() != GameState.GameOver)
                    _windowManager.Show<BriefingWindow.BriefingWindow>();
                else
                    _gameManager.ChangeState(GameState.LevelLoading);
            }
        }
    }
}
