/*
 * Serializable positions for a progress bar and its round variant.
 */
using System;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class ProgressBarSettings
    {
        public Vector3 Position;
        public Vector3 PositionRoundBar;
    }
}
