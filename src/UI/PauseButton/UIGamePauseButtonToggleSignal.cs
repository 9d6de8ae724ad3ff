/*
 * Signal payload holding one Enabled flag, which is false by default.
 */
namespace Game.UI.PauseButton
{
    public class UIGamePauseButtonToggleSignal
    {
        public bool Enabled=false;
    }
}
