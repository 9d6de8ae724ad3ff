/*
 * Any UI part that can report whether it is showing.
 */
namespace Game.UI.Interfaces
{
    public interface IUIElement
    {
        bool IsShowing();
    }
}
