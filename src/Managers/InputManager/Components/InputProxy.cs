/*
 * Redirects input from this object to the object in Target.
 */
using UnityEngine;

namespace Game.Managers.InputManager.Components
{
    public class InputProxy : MonoBehaviour
    {
        public GameObject Target;
    }
}
