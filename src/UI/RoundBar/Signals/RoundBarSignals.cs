/*
 * Signal payloads that drive RoundBarManager, each naming the resource provider whose round bar
 * starts, stops, changes visibility or changes countdown speed.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using UnityEngine;

namespace Game.UI.RoundBar.Signals
{
    public class RestoreableTapStartSignal
    {
        public IResourceDropSettingsProvider ResourceTapProviderState;
        public float Value;
        public float Speed;
        /// <summary>
        /// With the default of -1 the countdown starts at Value; only a positive offset replaces
        /// that start.
        /// </summary>
        public float Offset = -1;
    }

    public class RestoreableTapStopSignal
    {
        public IResourceDropSettingsProvider ResourceTapProviderState;
    }
    
    public class RestoreableTapHideSignal
    {
        /// <summary>
        /// RoundBarManager hides the bar when this is true and shows it when false.
        /// </summary>
        public bool _isShowing;
        public IResourceDropSettingsProvider ResourceTapProviderState;
    }
    
    public class RestoreableTapSpeedChangedSignal
    {
        public IResourceDropSettingsProvider State;
        public float Value;
    }
}
