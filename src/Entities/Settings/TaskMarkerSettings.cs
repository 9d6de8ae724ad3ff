/*
 * Serializable marker position plus cancel button position, which defaults to one unit up.
 */
using System;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class TaskMarkerSettings
    {
        public Vector3 Position;
        public Vector3 CancelButtonPosition = Vector3.up;
    }
}
