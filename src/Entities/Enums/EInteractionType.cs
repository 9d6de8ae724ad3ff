/*
 * Interaction kinds. None is 10, so default(EInteractionType) is Gathering, not None.
 */
namespace Game.Entities.Enums {
    public enum EInteractionType {
        None = 10,
        Gathering = 0,
        Club = 1,
        Dig = 2,
        Axe = 3,
        Build = 4,
        Button = 5,
    }
}
