/*
 * Two totem kinds, one for speed and one for interaction.
 */
namespace Game.Entities.Enums {
    public enum ETotemType {
        Speed,
        Interact,
    }
}
