/*
 * Bundles a product id with the callbacks for a successful or failed purchase.
 */
using System;

namespace Game.Systems.PremiumMarket
{
    public class BuyRequest
    {
        public string ProductId;
        public Action<BuyResultArgs> SuccessCallback;
        public Action<BuyRequestFailureReason> FailureCallback;
    }
}
