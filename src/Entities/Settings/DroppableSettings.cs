/*
 * Serializable spawn position and list of exit positions for a droppable object.
 */
using System;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class DroppableSettings
    {
        public Vector3 SpawnPosition;
        public Vector3[] ExitPositions;
    }
}
