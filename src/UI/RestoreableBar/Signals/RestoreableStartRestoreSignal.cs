/*
 * Starts a restore bar with the remaining time, total time and speed multiplier for one state.
 */
using Game.Entities.Interactable.States;
using UnityEngine;

namespace Game.UI.RestoreableBar.Signals
{
    public class RestoreableStartRestoreSignal
    {
        public RestoreableState RestoreableState;
        public float CurrentValue;
        public float MaxValue;
        public float Multiplier;
    }
}
