/*
 * Carries a new countdown speed multiplier for one restoring state.
 */
using Game.Entities.Interactable.States;

namespace Game.UI.RestoreableBar.Signals
{
    public class RestoreableSpeedChangedSignal
    {
        public RestoreableState RestoreableState;
        public float Value;
    }
}
