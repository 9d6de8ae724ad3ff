/*
 * Worker view with five facing directions, a direction setter, a visibility toggle and a position.
 * eDirection has Bottom but no plain Top.
 */
using UnityEngine;

namespace Game.Entities.Worker.Interfaces {
    public enum eDirection {
        TopRight,
        BottomRight,
        Bottom,
        TopLeft,
        BottomLeft
    }

    public interface IWorkerView {
        void SetDirection (eDirection currentDirection);

        void SetVisibility (bool flag);

        Vector3 GetPosition();
    }
}
