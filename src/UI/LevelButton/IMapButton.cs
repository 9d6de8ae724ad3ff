/*
 * Map button that reacts to clicks and reports whether it is active.
 */
namespace Game.UI.LevelButton
{
    public interface IMapButton
    {
        void OnButtonClick();
        bool IsActive();
    }
}
