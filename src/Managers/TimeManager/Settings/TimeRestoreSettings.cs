/*
 * Serializable inspector settings: per-resource time entries, a default time of 1 and a hidden
 * time of -1. The installer passes them only to TimeManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Managers.TimeManager.Settings
{
    [Serializable]
    public class TimeRestoreSettings
    {
        public List<ResourceTimePair> ResourceTimePairs;
        public float defaultTime = 1;
        [Space] 
        public float HiddenTime = -1;
    }
}
