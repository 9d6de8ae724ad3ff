/*
 * Carries the number of visible resource types to the resources label.
 */
namespace Game.UI.ResourcesLabel.Signals
{
    public class UIResourcesLabelPositionUpdatedSignal
    {
        public int Count;
    }
}
