/*
 * Payload-free notice that a booster count was increased or decreased.
 */
namespace Game.Managers.BoosterManager.Signals
{
	public class BoosterCountChangedSignal
	{
    
	}
}
