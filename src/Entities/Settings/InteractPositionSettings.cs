/*
 * Serializable list of positions where workers stand while interacting.
 */
using System;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class InteractPositionSettings
    {
        [Tooltip("Positions worker")]
        public Vector3[] Positions;
    }
}
