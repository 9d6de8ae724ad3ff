using Game.Managers.LifesManager;
using Game.Managers.SaveManager.Interfaces;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Cabinet
{
    /// <summary>
    /// An event class for cabinet that contains Zenject.SignalBus events
    /// </summary>
    public class CabinetSignals : MonoBehaviour
    {
        /// <summary>
        /// Show cabinet hint signal
        /// </summary>
        public class ShowCabinetHintSignal
        {
            /// <summary>
            /// String key
            /// </summary>
            public String Key;
            /// <summary>
            /// Position of objects
            /// </summary>
            public Vector3 Position;
        }
        
        /// <summary>
        /// Hide cabinet hint signal
        /// </summary>
        public class HideCabinetHintSignal
        {
        }

        /// <summary>
        /// Cabinet object unlock signal
        /// </summary>
        public class CabinetObjectUnlockSignal
        {
            /// <summary>
            /// Clicked Ui button
            /// </summary>
            public Button Button;
        }

        public class CabinetItemCreatedSignal
        {
            /// <summary>
            /// Clicked Ui button
            /// </summary>
            public Button Button;
        }
        public class CabinetItemPositionUpdateSignal
        {
        }
        public class CabinetStartFxSignal
        {
            public Vector3 Position;
        }
    }
}
