/*
 * Starts the booster pass and carries the booster types to apply.
 */
using System.Collections.Generic;
using Game.Managers.BoosterManager.Interfaces;

namespace Game.Managers.BoosterManager.Signals
{
	public class BoostersStartAppliedSignal
	{
		public List<BoosterType> ListBoosterType;
	}
}
