/*
 * Payload-free notice that ends the pass, so BoosterHandler runs its callback.
 */
namespace Game.Managers.BoosterManager.Signals
{
	public class BoostersStopAppliedSignal
	{
    
	}
}
