// Stand-in for UnityEngine.Purchasing.ConfigurationBuilder and StandardPurchasingModule (Unity IAP): the product catalogue handed to Initialize.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule Shared = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return Shared;
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductEntry> _products = new List<ProductEntry>();

        private ConfigurationBuilder()
        {
        }

        internal IEnumerable<ProductEntry> Products
        {
            get { return _products; }
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules are ignored in this stub, while Unity IAP sets up its stores from them.
            return new ConfigurationBuilder();
        }

        /// <summary>Adding an id again replaces the earlier entry.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            _products.RemoveAll(p => p.Id == id);
            _products.Add(new ProductEntry(id, type, storeIDs ?? new IDs()));
            return this;
        }

        internal sealed class ProductEntry
        {
            public ProductEntry(string id, ProductType type, IDs storeIds)
            {
                Id = id;
                Type = type;
                StoreIds = storeIds;
            }

            public string Id { get; }
            public ProductType Type { get; }
            public IDs StoreIds { get; }
        }
    }
}
