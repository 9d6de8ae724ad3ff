/*
 * Carries one booster type; BoosterManagerInstaller declares it on the container.
 */
using Game.Managers.BoosterManager.Interfaces;

namespace Game.Managers.BoosterManager.Signals
{
	public class BoosterSpentSignal
	{
		public BoosterType BoosterType;
	}
}
