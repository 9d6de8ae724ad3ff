// Stand-in for the store behind Unity IAP (stand-in only, no real store): answers unpaid unless a test completes a purchase.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The store that UnityPurchasing.Initialize talks to. Nothing is ever paid:
    /// - Initialize answers OnInitialized on the next frame with every product of the builder,
    ///   available, priced 0.99 USD; or OnInitializeFailed when
    ///   InitializationFailure is set, or NoProductsAvailable for an empty catalogue.
    /// - InitiatePurchase answers OnPurchaseFailed(product, PurchaseFailureAnswer) on the next
    ///   frame (PaymentDeclined unless a test changes it).
    /// - Only CompletePurchaseForTest, called by a test, runs ProcessPurchase; it also cancels the
    ///   pending failure of that product.
    /// - Apple RestoreTransactions reports false.
    /// Answers are delivered by a hidden DontDestroyOnLoad runner's Update. Everything is cleared on
    /// EngineLoop.Resetting.
    /// </summary>
    public static class StandInStore
    {
        public const string StoreName = "StandInStore";

        private static readonly List<KeyValuePair<int, Action>> Pending = new List<KeyValuePair<int, Action>>();
        private static readonly List<Product> PendingPurchases = new List<Product>();
        private static readonly List<string> Initiated = new List<string>();

        private static IStoreListener _listener;
        private static Controller _controller;
        private static StandInStoreRunner _runner;
        private static int _tick;

        static StandInStore()
        {
            EngineLoop.Resetting += Reset;
            Reset();
        }

        /// <summary>The reason every purchase fails with (PaymentDeclined by default).</summary>
        public static PurchaseFailureReason PurchaseFailureAnswer { get; set; }

        /// <summary>When set, Initialize fails with this reason.</summary>
        public static InitializationFailureReason? InitializationFailure { get; set; }

        /// <summary>Product ids passed to InitiatePurchase, oldest first.</summary>
        public static IReadOnlyList<string> InitiatedPurchases
        {
            get { return Initiated.AsReadOnly(); }
        }

        /// <summary>
        /// Pays for the product: builds a receipt and runs the listener's ProcessPurchase at once,
        /// returning its answer. Throws when the store is not initialized or has no such product.
        /// </summary>
        public static PurchaseProcessingResult CompletePurchaseForTest(string productId)
        {
            if (_controller == null || _listener == null)
            {
                throw new InvalidOperationException("[Store] CompletePurchaseForTest: the store is not initialized");
            }

            var product = _controller.products.WithID(productId);
            if (product == null)
            {
                throw new ArgumentException("[Store] CompletePurchaseForTest: no product " + productId, nameof(productId));
            }

            PendingPurchases.Remove(product);
            var transactionId = Guid.NewGuid().ToString("N");
            product.transactionID = transactionId;
            product.receipt = "{\"Store\":\"" + StoreName + "\",\"TransactionID\":\"" + transactionId +
                              "\",\"Payload\":\"" + product.definition.storeSpecificId.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
            Debug.Log($"[Store] purchase completed by test: {product.definition.id} transaction {transactionId}");
            var result = _listener.ProcessPurchase(new PurchaseEventArgs(product));
            Debug.Log($"[Store] ProcessPurchase({product.definition.id}) -> {result}");
            return result;
        }

        /// <summary>Forgets the store state and restores the default answers.</summary>
        public static void Reset()
        {
            _listener = null;
            _controller = null;
            if (_runner != null)
            {
                Object.Destroy(_runner.gameObject);
            }

            _runner = null;
            _tick = 0;
            Pending.Clear();
            PendingPurchases.Clear();
            Initiated.Clear();
            PurchaseFailureAnswer = PurchaseFailureReason.PaymentDeclined;
            InitializationFailure = null;
        }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null || builder == null)
            {
                throw new ArgumentNullException(listener == null ? nameof(listener) : nameof(builder));
            }

            var products = builder.Products
                .Select(p => new Product(
                    new ProductDefinition(p.Id, p.StoreIds.ForStore(StoreName, p.Id), p.Type),
                    MakeMetadata(0.99m, "USD")))
                .ToArray();
            Debug.Log($"[Store] Initialize with {products.Length} product(s): " +
                      string.Join(", ", products.Select(p => p.definition.id)));

            Later(() =>
            {
                var failure = InitializationFailure ??
                              (products.Length == 0 ? InitializationFailureReason.NoProductsAvailable : (InitializationFailureReason?) null);
                if (failure.HasValue)
                {
                    Debug.Log("[Store] initialization failed: " + failure.Value);
                    listener.OnInitializeFailed(failure.Value);
                    return;
                }

                _listener = listener;
                _controller = new Controller(new ProductCollection(products));
                PendingPurchases.Clear();
                listener.OnInitialized(_controller, new Extensions());
            });
        }

        internal static void Tick()
        {
            _tick++;
            var due = Pending.Where(p => p.Key <= _tick).ToList();
            Pending.RemoveAll(p => p.Key <= _tick);
            foreach (var entry in due)
            {
                entry.Value();
            }
        }

        private static void Later(Action action)
        {
            if (_runner == null)
            {
                var gameObject = new GameObject("[StandInStore]");
                Object.DontDestroyOnLoad(gameObject);
                _runner = gameObject.AddComponent<StandInStoreRunner>();
            }

            Pending.Add(new KeyValuePair<int, Action>(_tick + 1, action));
        }

        private static ProductMetadata MakeMetadata(decimal price, string isoCurrencyCode)
        {
            var amount = price.ToString("0.00", CultureInfo.InvariantCulture);
            var text = isoCurrencyCode == "USD" ? "$" + amount : amount + " " + isoCurrencyCode;
            return new ProductMetadata(text, price, isoCurrencyCode);
        }

        private sealed class Controller : IStoreController
        {
            public Controller(ProductCollection products)
            {
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                if (_controller != this)
                {
                    Debug.Log("[Store] InitiatePurchase on a stale controller is ignored");
                    return;
                }

                var listener = _listener;
                var id = product == null ? null : product.definition.id;
                Initiated.Add(id);
                Debug.Log($"[Store] InitiatePurchase {id}");
                if (product == null || !products.all.Contains(product))
                {
                    Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                    return;
                }

                if (PendingPurchases.Contains(product))
                {
                    Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                    return;
                }

                PendingPurchases.Add(product);
                Later(() =>
                {
                    // A test may have completed the purchase in the meantime.
                    if (!PendingPurchases.Remove(product))
                    {
                        return;
                    }

                    Debug.Log($"[Store] purchase of {product.definition.id} not paid: {PurchaseFailureAnswer}");
                    listener.OnPurchaseFailed(product, PurchaseFailureAnswer);
                });
            }
        }

        private sealed class Extensions : IExtensionProvider, IAppleExtensions
        {
            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T ? (T) (object) this : default(T);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("[Store] RestoreTransactions: nothing to restore");
                Later(() => callback?.Invoke(false));
            }
        }
    }

    /// <summary>Hidden runner that delivers the stand-in store's answers, one frame after the call.</summary>
    internal sealed class StandInStoreRunner : MonoBehaviour
    {
        private void Update()
        {
            StandInStore.Tick();
        }
    }
}
