/*
 * Resource kinds. Coin is 9, the position that Resource holds in EResourceEffectType.
 */
namespace Game.Entities.Enums {
    public enum EResourceType {
        Food, Wood, Gold, HardGem, ToolBox, Time, Potion, Magiclock, SpellPoint, Coin
    }
}
