/*
 * Serializable outline setup: position, size defaulting to 1, and thickness defaulting to Fat.
 */
using System;
using Game.Effects.FXOutline;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class OutlineSettings
    {
        public Vector3                     Position;
        public float                       Size      = 1f;
        public FXOutline.EOutlineThickness Thickness = FXOutline.EOutlineThickness.Fat;
    }
}
