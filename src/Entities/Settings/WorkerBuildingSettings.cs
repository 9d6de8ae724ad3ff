/*
 * Serializable worker icon offsets and worker start positions, each start marked as inside or
 * outside the building.
 */
using System;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class WorkerBuildingSettings
    {
        public Vector3[]      WorkerIcons;

        public StartPosition[] WorkerStartPositions;

        public void ReverseIcon()
        {
            // Mirrors every icon horizontally by negating x; calling it twice restores the
            // original offsets.
            for (var i = 0; i < WorkerIcons.Length; i++)
                WorkerIcons[i].x *= -1f;
        }

        [Serializable]
        public class StartPosition
        {
            public Vector3 position;
            public EState  state;

            public bool InBuilding => state == EState.Inside;

            public enum EState
            {
                Inside,
                Outside
            }
        }
    }
}
