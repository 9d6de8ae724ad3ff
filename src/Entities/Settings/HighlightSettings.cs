/*
 * Serializable on/off flag with a time range; GetRandomTime draws a random float between the
 * bounds, 20 to 30 by default.
 */
using System;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class HighlightSettings
    {
        public bool  Enabled;
        public float TimeMax = 30;
        public float TimeMin = 20;

        public float GetRandomTime()
        {
            return UnityEngine.Random.Range(TimeMin, TimeMax);
        }
    }
}
