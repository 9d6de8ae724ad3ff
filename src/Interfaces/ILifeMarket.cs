/*
 * Prices and purchases a life from the current life count and a time value.
 */
namespace Game.Interfaces {
    public interface ILifeMarket {
         int GetLifePrice(int currentCountLife, float currentTime);

        bool PurchaseLife(int currentCountLife, float currentTime);
    }
}
