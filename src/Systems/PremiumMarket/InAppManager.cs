/*
 * Wraps Unity IAP: it registers products as consumables, receives the store's initialization and
 * purchase callbacks, and routes each result to the callbacks of the request that started it.
 * InitializePurchasing must run first. The store later calls OnInitialized or OnInitializeFailed,
 * which set the static state that IsInitialized and the price getters read. BuyProductID queues a
 * BuyRequest before starting a purchase, and ProcessPurchase or OnPurchaseFailed later invokes and
 * removes every matching queued request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.CurrencyManager;
using Game.Helpers;
using UnityEngine;
using UnityEngine.Purchasing;
using Zenject;

namespace Game.Systems.PremiumMarket
{
    public class InAppManager : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// These fields are static, so the store state is shared by every instance and outlives any
        /// single one.
        /// </summary>
        private static IStoreController _mStoreController;
        private static IExtensionProvider _mStoreExtensionProvider;

        /// <summary>
        /// Set by OnInitializeFailed and cleared on success or by a new InitializePurchasing call;
        /// PremiumMarket polls it to schedule retries.
        /// </summary>
        private static bool _isInitializationFailed;
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("Store initialization: Completed!");
            _mStoreController = controller;
            _mStoreExtensionProvider = extensions;
            _isInitializationFailed = false;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log($"Store initialization: InitializationFailureReason:{error}");
            _isInitializationFailed = true;
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            CurrencyManager.CurrencyType currencyType = CurrencyManager.CurrencyType.USD;
            // The store's ISO code is parsed case-insensitively, so "eur" and "EUR" would both
            // match a member named EUR. Codes with no matching CurrencyType member keep USD.
            if (Enum.TryParse(args.purchasedProduct.metadata.isoCurrencyCode, true, out CurrencyManager.CurrencyType currencyTypeRaw))
            {
                currencyType = currencyTypeRaw;
            }
            BuyResultArgs resultArgs = new BuyResultArgs()
            {
                Receipt = args.purchasedProduct.receipt,
                Signature = args.purchasedProduct.transactionID,
                CurrencyType = currencyType,
                Price = args.purchasedProduct.metadata.localizedPrice
            };
            Debug.Log($"ProcessPurchase: PASS. Product: '{args.purchasedProduct.definition.id}'");
            
            // Every queued request for this product id is completed, and then the list is rebuilt
            // without them, so duplicate requests for one product all receive the same result.
            _currentRequests
                .Where(x => string.Equals(x.ProductId, args.purchasedProduct.definition.id, StringComparison.Ordinal))
                .ForEach(x => x.SuccessCallback.Invoke(resultArgs));
            _currentRequests = _currentRequests
                .Where(x => !string.Equals(x.ProductId, args.purchasedProduct.definition.id, StringComparison.Ordinal)).ToList();
            // Complete tells the store the purchase is finished, so it is not delivered through
            // ProcessPurchase again.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // Requests are matched against the product's store-specific id and receive the mapped
            // failure reason before they are removed.
            _currentRequests
                .Where(x => string.Equals(x.ProductId, product.definition.storeSpecificId, StringComparison.Ordinal))
                .ForEach(x => x.FailureCallback.Invoke(GetFailureReason(failureReason)));

            _currentRequests = _currentRequests
                .Where(x => !string.Equals(x.ProductId, product.definition.storeSpecificId, StringComparison.Ordinal)).ToList();
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        }
        
        /// <summary>
        /// Maps store failure reasons one to one onto BuyRequestFailureReason; any value not listed
        /// becomes FailedToPurchase.
        /// </summary>
        private static BuyRequestFailureReason GetFailureReason(PurchaseFailureReason failureReason)
        {
            switch (failureReason)
            {
                case PurchaseFailureReason.ProductUnavailable: return BuyRequestFailureReason.ProductUnavailable;
                case PurchaseFailureReason.DuplicateTransaction: return BuyRequestFailureReason.DuplicateTransaction;
                case PurchaseFailureReason.ExistingPurchasePending: return BuyRequestFailureReason.ExistingPurchasePending;
                case PurchaseFailureReason.PaymentDeclined: return BuyRequestFailureReason.PaymentDeclined;
                case PurchaseFailureReason.PurchasingUnavailable: return BuyRequestFailureReason.PurchasingUnavailable;
                case PurchaseFailureReason.SignatureInvalid: return BuyRequestFailureReason.SignatureInvalid;
                case PurchaseFailureReason.Unknown: return BuyRequestFailureReason.Unknown;
                case PurchaseFailureReason.UserCancelled: return BuyRequestFailureReason.UserCancelled;
                default: return BuyRequestFailureReason.FailedToPurchase;
            }
        }

        private void Awake()
        {
            // Keeps this component alive across scene loads so store callbacks that arrive later
            // still reach their listener.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Pending purchase requests, added by BuyProductID and removed when the store reports
        /// success or failure.
        /// </summary>
        private List<BuyRequest> _currentRequests = new List<BuyRequest>();

        /// <summary>
        /// Registered product ids accumulate across InitializePurchasing calls, so a retry
        /// registers earlier products again as well.
        /// </summary>
        private readonly List<KeyValuePair<string, IDs>> _ids = new List<KeyValuePair<string, IDs>>();

        public void InitializePurchasing(PremiumProduct[] products)
        {
            // Clearing the state first keeps IsInitialized false until the store answers this new
            // initialization.
            _mStoreController = null;
            _mStoreExtensionProvider = null;
            _isInitializationFailed = false;
            var module = StandardPurchasingModule.Instance();
            var builder = ConfigurationBuilder.Instance(module);
            foreach (PremiumProduct product in products)
            {
                // Ids already registered are skipped, so a retry with the same array adds no
                // duplicates.
                if (_ids.Exists(x => x.Key == product.Id))
                {
                    continue;
                }
                // The same id is used for both the Apple and Google stores.
                _ids.Add(new KeyValuePair<string, IDs>(product.Id, new IDs { { product.Id, AppleAppStore.Name, GooglePlay.Name } }));
            }
            foreach (KeyValuePair<string,IDs> product in _ids)
            {
                builder.AddProduct(product.Key, ProductType.Consumable, product.Value);
            }
            UnityPurchasing.Initialize(this, builder);
        }

        public string GetPriceCurrency(string productId)
        {
            // Returns an empty string while the store is uninitialized or no product has this id;
            // GetPriceString and GetPrice follow the same pattern, with GetPrice returning 0.
            return IsInitialized() ? _mStoreController?.products.all.FirstOrDefault(x => x.definition.id == productId)?.metadata?.isoCurrencyCode ?? string.Empty : string.Empty;
        }

        public string GetPriceString(string productId)
        {
            return IsInitialized() ? _mStoreController?.products.all.FirstOrDefault(x => x.definition.id == productId)?.metadata?.localizedPriceString ?? string.Empty : string.Empty;
        }

        public decimal GetPrice(string productId)
        {
            return IsInitialized() ? _mStoreController?.products.all.FirstOrDefault(x => x.definition.id == productId)?.metadata?.localizedPrice ?? (decimal)0.0 : 0;
        }

        public bool IsInitialized()
        {
            // OnInitialized sets both fields together, so checking both confirms that callback has
            // run.
            return _mStoreController != null && _mStoreExtensionProvider != null;
        }
        
        public bool IsInitializationFailed()
        {
            return _isInitializationFailed;
        }
        
        public void BuyProductID(string productId, Action<BuyResultArgs> successCallback, Action<BuyRequestFailureReason> failureCallback)
        {
            try
            {
                if (IsInitialized())
                {
                    Product product = _mStoreController.products.WithID(productId);
                    if (product != null && product.availableToPurchase)
                    {
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                        // The request is queued before InitiatePurchase, so it is already in the
                        // list whenever the store reports the result.
                        _currentRequests.Add(new BuyRequest
                        {
                            FailureCallback = failureCallback,
                            ProductId = productId,
                            SuccessCallback = successCallback
                        });
                        _mStoreController.InitiatePurchase(product);
                    }
                    else
                    {
                        // The failure paths call failureCallback before this method returns and
                        // queue nothing.
                        failureCallback.Invoke(BuyRequestFailureReason.ProductNotAvailable);
                        Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    }
                }
                else
                {
                    failureCallback.Invoke(BuyRequestFailureReason.NotInitialized);
                    Debug.Log("BuyProductID FAIL. Not initialized.");
                }
            }
            catch (Exception e)
            {
                // Any exception thrown inside the try is reported to the caller as Exception.
                failureCallback.Invoke(BuyRequestFailureReason.Exception);
                Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            }
        }

        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }
            // Restoring is attempted only on iPhone and macOS players, and its result is only
            // logged.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("RestorePurchases started ...");
                IAppleExtensions apple = _mStoreExtensionProvider.GetExtension<IAppleExtensions>();

                apple.RestoreTransactions(result => Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore."));
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }
    }
}
