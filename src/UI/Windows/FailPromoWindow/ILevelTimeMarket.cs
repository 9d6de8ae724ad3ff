/*
 * Price and purchase of extra level time, both depending on the try count. The purchase reports
 * its result as a bool.
 */
namespace Game.UI.Windows.FailPromoWindow
{
    public interface ILevelTimeMarket
    {
        int GetAdditionalLevelTimePrice(int tryCount);
        bool PurchaseAdditionalLevelTime(int tryCount);
    }
}
