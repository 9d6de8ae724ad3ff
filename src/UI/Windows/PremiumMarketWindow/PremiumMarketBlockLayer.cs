/*
 * Shows or hides a blocking overlay in the premium market window and keeps its header and
 * description text localized. Zenject calls Construct, which stores the dependencies and
 * subscribes OnLocalize to localization changes. SelectClick then sets visibility for the chosen
 * market tab, and OnDestroy removes the subscription.
 */
using System.Runtime.InteropServices;
using Game.Systems.LocalizationSystem;
using Game.Systems.PremiumMarket;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.PremiumMarketWindow
{
    public class PremiumMarketBlockLayer : MonoBehaviour
    {
        [SerializeField] private Text _header;
        [SerializeField] private Text _description;

        private SignalBus _signalBus;
        private LocalizationSystem _localizationSystem;
        private Systems.PremiumMarket.PremiumMarket _premiumMarket;

        private string _localkit = "ui.market.block.";

        [Inject]
        public void Construct(SignalBus signalBus, LocalizationSystem localizationSystem, Systems.PremiumMarket.PremiumMarket premiumMarket)
        {
            _signalBus = signalBus;
            _localizationSystem = localizationSystem;
            _premiumMarket = premiumMarket;
            // The texts are filled only when a LocalizationChangedSignal arrives, not here at
            // construction.
            _signalBus.Subscribe<LocalizationChangedSignal>(OnLocalize);
        }

        public void SelectClick(EPremiumMarketType type)
        {
            // Visible only while the market is not initialized and the tab is not Boosters; for
            // example, an uninitialized market with Boosters selected hides the overlay.
            gameObject.SetActive(!_premiumMarket.IsInitialized() && !(type == EPremiumMarketType.Boosters));
        }

        private void OnLocalize()
        {
            _header.text = _localizationSystem._($"{_localkit}header");
            _description.text = _localizationSystem._($"{_localkit}description");
        }

        private void OnDestroy()
        {
            _signalBus.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
        }

    }
}
