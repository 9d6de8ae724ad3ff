/*
 * Navigation set automatically or manually; Auto is the default.
 */
namespace UnityEngine.UI.Extensions
{
    public enum NavigationMode
    {
        Auto,
        Manual
    }
}
