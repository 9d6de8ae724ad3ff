/*
 * Serializable path option whose Attached flag defaults to true.
 */
using System;

namespace Game.Entities.Settings
{
    [Serializable]
    public class PathSettings
    {
        public bool Attached = true;
    }
}
