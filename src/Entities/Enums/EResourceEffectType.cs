/*
 * Resource effect kinds. Positions 0 to 8 match EResourceType by name, and the last member is
 * Resource rather than Coin.
 */
namespace Game.Entities.Enums {
    public enum EResourceEffectType {
        Food, Wood, Gold, HardGem, ToolBox, Time, Potion, Magiclock, SpellPoint, Resource
    }
}
