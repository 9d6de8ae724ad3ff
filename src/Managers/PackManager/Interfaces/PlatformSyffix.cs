/*
 * Platform suffixes for Windows, OSX, IOS and Android; unlike PlatformFlags, it has no Switch.
 */
namespace Game.Managers.PackManager.Interfaces {
    public enum PlatformSyffix {
        Windows,
        OSX,
        IOS,
        Android
    }
}
