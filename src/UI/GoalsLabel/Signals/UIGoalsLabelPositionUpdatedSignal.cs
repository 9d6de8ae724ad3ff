/*
 * Signal message carrying a single integer count for the goals label.
 */
namespace Game.UI.GoalsLabel.Signals
{
    public class UIGoalsLabelPositionUpdatedSignal
    {
        public int Count;
    }
}
