/*
 * Carries no data; UITooltipWindow fades its panel out on receiving it.
 */
namespace Game.UI.Tooltip
{
    public class HideTooltipSignal
    {

    }
}
