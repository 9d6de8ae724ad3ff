/*
 * Asks for the bar of one restoring state to be removed.
 */
using Game.Entities.Interactable.States;
using UnityEngine;

namespace Game.UI.RestoreableBar.Signals
{
    public class RestoreableStopRestoreSignal
    {
        public RestoreableState RestoreableState;
    }
}
