/*
 * Worker icon positions, either all of them or one by index, plus an IsReverseIcon flag.
 */
using UnityEngine;

namespace Game.Entities.Interactable.Interfaces {
    public interface IWorkerIconProvider {
        Vector3[] GetPositionWorkerIcons();

        Vector3 GetPositionWorkerIcon(int number);

        bool IsReverseIcon();

    }
}
