/*
 * Gives an icon as a string.
 */
namespace Game.UI.Interfaces
{
    public interface IUIIcon
    {
        string GetIcon();
    }
}
