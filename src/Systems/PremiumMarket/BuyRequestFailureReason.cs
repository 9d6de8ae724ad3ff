/*
 * Reasons a purchase request can fail, from missing products and setup to declined payment and
 * user cancellation. Values are implicit, starting at 0.
 */
namespace Game.Systems.PremiumMarket
{
    public enum BuyRequestFailureReason
    {
        ProductNotAvailable,
        NotInitialized,
        Exception,
        FailedToPurchase,
        ProductUnavailable,
        DuplicateTransaction,
        ExistingPurchasePending,
        PaymentDeclined,
        PurchasingUnavailable,
        SignatureInvalid,
        Unknown,
        UserCancelled
    }
}
