/*
 * Serializable position plus scale settings that default to ScaleSettings.Normal.
 */
using System;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class GoalAttentionSettings
    {
        public Vector3       Position;
        public ScaleSettings ScaleSettings = ScaleSettings.Normal;
    }
}
