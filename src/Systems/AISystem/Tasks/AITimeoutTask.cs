/*
 * Waits a fixed number of seconds of game time, subtracting the frame delta on each Tick.
 */
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
	public class AITimeoutTask : AITask
	{
		float _timeout;

		public AITimeoutTask(float timeout)
		{
			this._timeout = timeout;
		}

		public override bool Tick(IAIFacade aiFacade)
		{
			this._timeout -= Time.deltaTime;
			
			return this._timeout < 0;
		}

		public override float LastTime()
		{
			// Can be negative once the countdown has passed zero.
			return this._timeout;
		}

		public class Factory : PlaceholderFactory<
			float,
			AITimeoutTask>
		{
		}
	}
}
