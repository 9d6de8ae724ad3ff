/*
 * Signal carrying a chapter number and the chapter switch button's mode, both set through the
 * constructor.
 */
using Game.UI.Buttons;

namespace Game.Managers.LevelSettingsManager.Signals
{
    public class ChapterUpdatedSignal
    {
        public int Chapter { get; set; }
        public UISwitchChapterButton.eMode EMode { get; set; }

        public ChapterUpdatedSignal(int chapter, UISwitchChapterButton.eMode eMode)
        {
            Chapter = chapter;
            EMode = eMode;
        }
    }
}
