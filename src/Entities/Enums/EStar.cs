/*
 * Star ratings numbered 1 to 3. default(EStar) is 0, which names no member.
 */
namespace Game.Entities.Enums {
    public enum EStar {
        OneStar = 1,
        TwoStars = 2,
        ThreeStars = 3,
    }
}
