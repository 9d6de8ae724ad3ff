/*
 * Serializable set of four side positions for hints, with a lookup by hint position type.
 */
using System;
using Game.UI.Hint.Interfaces;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class HintSettings
    {
        public Vector3 UpPosition;
        public Vector3 RightPosition;
        public Vector3 DownPosition;
        public Vector3 LeftPosition;

        public Vector3 GetPosition(EHintPositionType type)
        {
            switch (type)
            {
                case EHintPositionType.Up:
                    return UpPosition;
                case EHintPositionType.Right:
                    return RightPosition;
                case EHintPositionType.Down:
                    return DownPosition;
                case EHintPositionType.Left:
                    return LeftPosition;
            }

            // Any other type value falls back to the up position, unlike the gamepad corner
            // lookup, which returns zero.
            return UpPosition;
        }
    }
}
