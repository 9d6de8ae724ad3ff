/*
 * Waits until a worker stops being hungry, then waits a further 0.2 seconds.
 */
using Game.Entities.Worker.Interfaces;
using Game.Systems.AISystem.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.AISystem.Tasks
{
	public class AIWaitFoodTask : AITask
	{
		readonly IHungryProvider _hungryProvider;

		float _delay = 0.2f;
		
		public AIWaitFoodTask(IHungryProvider hungryProvider)
		{
			this._hungryProvider = hungryProvider;
		}

		public override bool Tick(IAIFacade aiFacade)
		{
			if (!this._hungryProvider.IsHungry())
			{
				// The delay only drains while the worker is not hungry. If hunger returns, it
				// pauses at its current value rather than resetting.
				this._delay -= Time.deltaTime;
			}

			return this._delay < 0;
		}

		public override float LastTime()
		{
			if (this._hungryProvider.IsHungry())
			{
				// While the worker is hungry the delay is not draining, so float.MaxValue is
				// reported.
				return float.MaxValue;
			}
			
			return this._delay;
		}
		
		public class Factory : PlaceholderFactory<IHungryProvider, AIWaitFoodTask>
		{
		}
	}
}
