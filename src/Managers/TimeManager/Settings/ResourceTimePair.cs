/*
 * Serializable pair of a resource type and a time value, listed in TimeRestoreSettings.
 */
using System;
using Game.Entities.Enums;

namespace Game.Managers.TimeManager.Settings
{
    [Serializable]
    public class ResourceTimePair
    {
        public EResourceType Type;
        public float Time;
    }
}
