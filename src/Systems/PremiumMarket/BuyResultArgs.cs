/*
 * Purchase result data: receipt, signature, currency type and a decimal price.
 */
using Game.Managers.CurrencyManager;
 
namespace Game.Systems.PremiumMarket
{
    public struct BuyResultArgs
    {
        public string Receipt;
        public string Signature;
        public CurrencyManager.CurrencyType CurrencyType;
        public decimal Price;
    }
}
