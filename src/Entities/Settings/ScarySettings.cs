/*
 * Serializable position and size, with size defaulting to 1.
 */
using System;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class ScarySettings
    {
        public Vector3 Position;
        public float   Size = 1f;
    }
}
