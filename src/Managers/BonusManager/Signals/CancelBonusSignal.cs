/*
 * Cancel signal; its BonusType field is inherited from StopBonusSignal.
 */
namespace Game.Managers.BonusManager.Signals
{
    public class CancelBonusSignal : StopBonusSignal
    {
    }
}
