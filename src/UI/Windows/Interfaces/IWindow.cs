/*
 * Window shown with untyped params arguments, hidden, and asked whether it is showing.
 */
namespace Game.UI.Windows.Interfaces
{
    public interface IWindow
    {
        void Show(params object[] args);
        void Hide();
        bool IsShowing();
    }
}
