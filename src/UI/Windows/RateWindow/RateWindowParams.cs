/*
 * Carries the rate trigger, which is Unknown when left unset.
 */
namespace Game.UI.Windows.RateWindow
{
    public struct RateWindowParams
    {
        public ERateTrigger Trigger;
    }
}
