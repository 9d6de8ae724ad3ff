// Stand-in for UnityEngine.Purchasing.UnityPurchasing (Unity IAP): starts the stand-in store (see StandInStore).
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>The listener hears OnInitialized (or OnInitializeFailed) on the next frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore.Initialize(listener, builder);
        }
    }
}
