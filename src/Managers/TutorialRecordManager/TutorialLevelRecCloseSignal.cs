/*
 * Payload-free signal; subscribers react only to its type being fired.
 */
namespace Game.Managers.TutorialRecordManager
{
    public class TutorialLevelRecCloseSignal
    {
    }
}
