/*
 * Supplies positions for a task marker and for its cancel button.
 */
using UnityEngine;

namespace Game.UI.TaskMarker.Interfaces
{
    public interface ITaskMarkerPositionProvider
    {
        Vector3 GetTaskMarkerPosition();
        Vector3 GetCancelButtonPosition();
    }
}
