/*
 * Renders a cloud worker with a single bottom renderer group whatever direction is requested.
 * Hiding disables that group and marks the view invisible, while showing clears the flag and
 * re-enables the group through SetDirection.
 */
using System.Linq;
using Game.Entities.Worker.Interfaces;
using Game.Systems.AISystem;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker.Cloud
{
	public class CloudView : WorkerView
	{
		public override void SetDirection(eDirection currentDirection)
		{
			_currentDirection = currentDirection;
			
			if (!_isInvisible)
				ToggleRenderers(_bottomRenderers, true);
		}

		public override void SetVisibility(bool flag)
		{
			if (!flag)
			{
				_isInvisible = true;
				ToggleRenderers(_bottomRenderers, false);
				return;
			}

			_isInvisible = false;
			SetDirection(eDirection.Bottom);
		}

		[Inject]
		protected void Construct([Inject(Id = "BottomRenderers")] Renderer[] bottomRenderers)
		{
			_bottomRenderers = bottomRenderers.Select(x => x).ToArray();

			SetDirection(eDirection.Bottom);
		}
	}
}
