/*
 * Color channels R, G, B and A at 0 to 3, then hue, saturation and value at 4 to 6.
 */
namespace UnityEngine.UI.Extensions.ColorPicker
{
    public enum ColorValues
    {
        R = 0,
        G = 1,
        B = 2,
        A = 3,
        Hue = 4,
        Saturation = 5,
        Value = 6
    }
}
