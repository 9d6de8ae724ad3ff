/*
 * Holds one touch's mutable state: its target, its lifetime, and pressed, blocked and
 * over-activated flags.
 */
using UnityEngine;

namespace Game.Managers.InputManager
{
    internal class TouchState
    {
        public GameObject ActiveTarget;
        public bool Blocked;
        public float Lifetime;
        public bool OverActivated;
        public bool Pressed;
    }
}
