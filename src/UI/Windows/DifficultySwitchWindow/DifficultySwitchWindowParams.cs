/*
 * One flag, IsHiddenClose, which is false in a default instance.
 */
namespace Game.UI.Windows.DifficultySwitchWindow
{
    public struct DifficultySwitchWindowParams
    {
        public bool IsHiddenClose;
    }
}
