/*
 * Request for a tooltip: position, localization id and kind of canvas.
 */
using UnityEngine;

namespace Game.UI.Tooltip
{
    public class ShowTooltipSignal
    {
        public Vector3 SignalTooltipPosition;
        public string SignalTooltipId;
        public bool IsGlobalCanvas;
    }
}
