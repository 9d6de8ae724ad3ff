/*
 * Tutorial element that can be reset, reparented to a Transform, and asked for its RectTransform.
 */
using UnityEngine;

namespace Game.UI.Windows.MenuTutorialWindow
{
    public interface ITutorialObject
    {
        void ResetObject();
        void SetParent(Transform parent);
        RectTransform GetRectTransform();
    }
}
