/*
 * Shows the player's coin count and opens the premium market when either coin button is pressed.
 * Construct subscribes to CoinsUpdatedSignal, announces itself with CoinDisplayRegisterSignal and
 * fills the text from CoinManager's current count. From then on the signal overload keeps the text
 * current. OnDestroy removes the subscription and the button listeners.
 */
using System;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.CoinManager;
using Game.Managers.CoinManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.UI.SubCanvas;
using Game.UI.Windows;
using Game.UI.Windows.PremiumMarketWindow;
using ModestTree;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.CoinDisplay
{
    public class UICoinDisplay : MonoBehaviour
    {
        [Inject]
        public void Construct(SignalBus signalBus, CoinManager coinManager, WindowManager windowManager)
        {
            // The serialized fields are set in the inspector before injection, so these asserts
            // check the scene setup; the buy button is optional and is wired only when present.
            Assert.IsNotNull(_coinsTextField);
            Assert.IsNotNull(_coinsAddButton);
            _windowManager = windowManager;
            _signalBus = signalBus;
            _coinManager = coinManager;

            if (_signalBus != null)
                _signalBus.Subscribe<CoinsUpdatedSignal>(OnCoinsUpdated);

            _signalBus?.Fire(new CoinDisplayRegisterSignal{CoinDisplay= this});
            // The int overload fills the text once, so it is correct before any CoinsUpdatedSignal
            // arrives.
            OnCoinsUpdated(_coinManager.GetCount());
            if (_coinsAddButton != null)
            {
                _coinsAddButton.onClick.AddListener(OnCoinsAdd);
                // Each button gets two listeners: one opens the market with the HardGems type, and
                // the other fires the click sound signal.
                _coinsAddButton.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal()
                    {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));
            }
            if (_coinsBuyButton != null)
            {
                _coinsBuyButton.onClick.AddListener(OnCoinsAdd);
                _coinsBuyButton.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal()
                    {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));
            }
        }
        [SerializeField] private Button _coinsAddButton;
        [SerializeField] private Button _coinsBuyButton;
        [SerializeField] private Text _coinsTextField;
        private CoinManager _coinManager;
        private SignalBus _signalBus;
        private WindowManager _windowManager;

        public Vector3 GetCoinPosition()
        {
            return transform.position;
        }

        private void OnCoinsAdd()
        {
            _windowManager.Show<PremiumMarketWindow>(EPremiumMarketType.HardGems);
        }

        private void OnCoinsUpdated(int obj)
        {
            _coinsTextField.text = obj.ToString();
        }

        private void OnCoinsUpdated(CoinsUpdatedSignal signal)
        {
            _coinsTextField.text = signal.Count.ToString();
        }
        
        private void OnDestroy()
        {
            if (_coinsAddButton != null) 
                _coinsAddButton.onClick.RemoveAllListeners();
            if (_coinsBuyButton != null)
                _coinsBuyButton.onClick.RemoveAllListeners();
            if (_signalBus != null)
                _signalBus.Unsubscribe<CoinsUpdatedSignal>(OnCoinsUpdated);
        }
    }
}
