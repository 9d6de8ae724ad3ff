/*
 * Serializable set of four corner positions, with a lookup returning the one matching a corner
 * type.
 */
using System;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class GamepadTargetSettings
    {
        public Vector3 UpLeftPosition;
        public Vector3 UpRightPosition;
        public Vector3 DownRightPosition;
        public Vector3 DownLeftPosition;

        public Vector3 GetGamepadTargetPosition(EGamepadTargetPositionType type)
        {
            switch (type)
            {
                case EGamepadTargetPositionType.UpLeft:
                    return UpLeftPosition;
                case EGamepadTargetPositionType.UpRight:
                    return UpRightPosition;
                case EGamepadTargetPositionType.DownLeft:
                    return DownLeftPosition;
                case EGamepadTargetPositionType.DownRight:
                    return DownRightPosition;
            }

            // Any type value other than the four corners returns the zero vector.
            return Vector3.zero;
        }
    }
}
