/*
 * Gradient direction, and whether a gradient is global or local; Vertical and Global are the
 * defaults.
 */
namespace UnityEngine.UI.Extensions
{
    public enum GradientDir { Vertical, Horizontal, DiagonalLeftToRight, DiagonalRightToLeft }
    public enum GradientMode { Global, Local}

}
