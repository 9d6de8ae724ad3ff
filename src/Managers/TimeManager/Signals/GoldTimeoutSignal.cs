/*
 * Empty marker class, declared as a signal in TimeManagerInstaller, carrying no data.
 */
namespace Game.Managers.TimeManager.Signals
{
    public class GoldTimeoutSignal{}
}
