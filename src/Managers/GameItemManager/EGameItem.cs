/*
 * Game item kinds. Star is the only member, so it is also the default.
 */
namespace Game.Managers.GameItemManager {
    public enum EGameItem {
        Star
    }
}
