/*
 * Serializable holder for one position used by the hammer bonus.
 */
using System;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class HammerBonusSettings
    {
        [Tooltip("Purple rectanlge in editor")]
        public Vector3 Position;
    }
}
