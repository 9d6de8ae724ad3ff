/*
 * Signals that carry a SwitchRestoreableState: selecting makes the manager spawn a resource choice
 * panel for the state, and selected removes that panel.
 */
using Game.Entities.Interactable.States;
using UnityEngine;

namespace Game.UI.SelectableResources.Signals
{
    public class ResourcesSelectedSignal
    {
        public SwitchRestoreableState State;
    }
    
    public class ResourcesSelectingSignal
    {
        public SwitchRestoreableState State;
    }
}
