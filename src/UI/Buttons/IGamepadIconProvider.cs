/*
 * Sets gamepad icons by player action, either onto a given UI Button or for the action alone.
 * GetGamepadIconImage returns nothing.
 */
using Game.Managers.InputManager;
using UnityEngine.UI;

namespace Game.UI.Buttons
{
    public interface IGamepadIconProvider
    {
        void GetGamepadIconImage(Button button, PlayerActionTypes actionType);
        void SetGamepadIcon(PlayerActionTypes actionType);
    }
}
