/*
 * Reports whether a hint is showing, takes note of a shown UIHint, and gives a Vector3 position
 * for each of four sides.
 */
using UnityEngine;

namespace Game.UI.Hint.Interfaces
{
    public interface IHintProvider
    {
        bool IsShowingHint();
        void OnHintShown(UIHint hint);

        Vector3 GetHintPosition(EHintPositionType type);
    }

    public enum EHintPositionType
    {
        Up,
        Right,
        Down,
        Left
    }
}
