/*
 * Exposes the configured premium products and buys them through InAppManager. Initialize
 * subscribes to remote-settings updates and starts a coroutine that keeps initializing the store
 * until it succeeds. The coroutine then fills each product's Price and PriceTitle from store data
 * and marks the market ready. PurchaseProduct refuses until that point; on success it logs
 * revenue, fires FullGameUnlockSignal and stores the full-game status.
 */
using System;
using System.Collections;
using System.Linq;
using Game.Managers.AsyncManager;
using Game.Helpers;
using Game.Managers.GameManager;
using Game.Managers.NetworkManager;
using Game.Managers.RemoteSettingsManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using Game.UI.Windows;
using UnityEngine;
using Zenject;

namespace Game.Systems.PremiumMarket
{
    public class PremiumMarket : IInitializable, IDisposable
    {
        private readonly PremiumProduct[] _products;
        private readonly WindowManager _windowManager;
        private readonly GameManager _gameManager;
        private readonly IGameAnalyticsGroup _gameAnalyticsGroup;
        private readonly ISaveManager _saveManager;
        private readonly SignalBus _signalBus;
        private readonly AsyncManager _asyncManager;
        private readonly InAppManager _inAppManager;
        private readonly AnalyticsGlobalContext _analyticsGlobalContext;
        private readonly NetworkManager _networkManager;
        private readonly RemoteSettingsManager _remoteSettingsManager;

        /// <summary>
        /// Set only at the end of the init coroutine, after all prices are filled.
        /// </summary>
        private bool _isInitialized;

        public PremiumMarket(
            PremiumProduct[] products,
            WindowManager windowManager,
            GameManager gameManager,
            IGameAnalyticsGroup gameAnalyticsGroup,
            ISaveManager saveManager,
            SignalBus signalBus,
            AsyncManager asyncManager,
            InAppManager inAppManager,
            AnalyticsGlobalContext analyticsGlobalContext,
            NetworkManager networkManager,
            RemoteSettingsManager remoteSettingsManager)
        {
            _products = products;
            _asyncManager = asyncManager;
            _inAppManager = inAppManager;
            _analyticsGlobalContext = analyticsGlobalContext;
            _networkManager = networkManager;
            _remoteSettingsManager = remoteSettingsManager;
            _windowManager = windowManager;
            _gameManager = gameManager;
            _gameAnalyticsGroup = gameAnalyticsGroup;
            _saveManager = saveManager;
            _signalBus = signalBus;
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<RemoteSettingsLoadedSignal>(OnRemoteSettingsLoaded);
        }

        public void Initialize()
        {
            _signalBus.Subscribe<RemoteSettingsLoadedSignal>(OnRemoteSettingsLoaded);
            _asyncManager.StartCoroutine(_Initialize());
        }

        private void OnRemoteSettingsLoaded()
        {
            foreach (PremiumProduct product in _products)
            {
                // The remote value replaces Price, with the current Price passed as the fallback.
                // The init coroutine also writes Price, so whichever runs last decides the value.
                product.Price = _remoteSettingsManager.GetProductPriceInCoins(product.Id, product.Price);
            }
            _signalBus.Fire<PremiumMarketUpdatedSignal>();
        }

        public PremiumProduct[] GetProducts()
        {
            return _products;
        }

        public PremiumProduct GetProduct(string id)
        {
            // First throws when no product has this id.
            return _products.First(x => x.Id == id);
        }

        public void PurchaseHardProduct(PremiumProduct product, Action successCallback, Action failureCallback)
        {
        }

        public void PurchaseProduct(PremiumProduct product, Action successCallback, Action failureCallback)
        {
            // The analytics event is sent before the readiness check, so it is recorded even for
            // attempts that fail at once.
            _gameAnalyticsGroup.CurrencyPurchase(product.Price, product.AnalyticsId);

            if (!IsInitialized())
            {
                failureCallback.Invoke();
                return;
            }

            _inAppManager.BuyProductID(product.Id, (args) =>
            {
                _gameAnalyticsGroup.LogRevenue(args.CurrencyType, product.Id, 1, args.Price, args.Receipt, args.Signature);
                _signalBus.Fire<FullGameUnlockSignal>();
                _saveManager.GetCommonStorage().SetFullGameStatus();
                successCallback.Invoke();
            }, (x) => {failureCallback.Invoke();});
        }

        public bool IsInitialized()
        {
            return _isInitialized;
        }
        
        private IEnumerator _Initialize()
        {
            _inAppManager.InitializePurchasing(_products);
            // Polls once per frame. After a reported failure it waits 10 seconds and restarts
            // initialization, which clears the failure flag, so retries repeat until the store
            // initializes.
            while (!_inAppManager.IsInitialized())
            {
                if (_inAppManager.IsInitializationFailed())
                {
                    yield return new WaitForSeconds(10);
                    _inAppManager.InitializePurchasing(_products);
                }
                yield return null;
            }

            foreach (PremiumProduct product in _products)
            {
                // Price holds the store price in hundredths, truncated; a store price of 4.99
                // becomes 499.
                product.Price = (int)(_inAppManager.GetPrice(product.Id)*100);
                decimal price = _inAppManager.GetPrice(product.Id);
                string priceCurrency = _inAppManager.GetPriceCurrency(product.Id);
                // With a currency code, the title comes from CurrencyFormatter. Otherwise the
                // price is formatted with the current culture's currency symbol and no decimals,
                // so 4.99 shows as $5 under en-US.
                if (!string.IsNullOrEmpty(priceCurrency))
                {
                    product.PriceTitle = $"{CurrencyFormatter.GetCurrencyString(price, priceCurrency)}";
                }
                else
                {
                    product.PriceTitle = $"{price:C0}";
                }
            }

            _isInitialized = true;
        }
    }
}
