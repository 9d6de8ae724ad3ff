/*
 * Holds serializable input radii; RaycastRadius sizes the circle-cast fallback.
 */
using System;

namespace Game.Managers.InputManager.Settings
{
    [Serializable]
    public class InputManagerSettings
    {
        public float RaycastRadius = 0.5f;
        public float RaycastDropRadius = 2f;
    }
}
