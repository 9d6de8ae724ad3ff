/*
 * Input contract: pointer position and down state, a UI-hover check, and object filtering set
 * through SetFilters.
 */
using UnityEngine;

namespace Game.Managers.InputManager {
    public interface IInputManager {

        Vector3 GetPointerPosition();

        bool IsPointerDown();

        bool IsObjectAllowed(GameObject obj);

        bool IsPointerOverUI();

        void SetFilters(GameObject[] objs);
    }
}
