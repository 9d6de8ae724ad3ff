/*
 * Shows one of three renderer groups for the additional worker's facing: top-right for both top
 * directions, bottom-right for both bottom diagonals, and bottom for straight down. Left-facing
 * directions reuse the right-facing groups, mirrored by a horizontal scale of -1.
 */
using Game.Entities.Worker.Interfaces;
using Game.Systems.AISystem;
using UnityEngine;
using UnityEngine.Rendering;
using Zenject;

namespace Game.Entities.Worker.AdditionalWorker
{
    public class AdditionalWorkerView : WorkerView
	{
		public override void SetDirection(eDirection currentDirection)
		{
			_currentDirection = currentDirection;

			// The direction is recorded before this check, so an invisible view keeps the latest
			// direction without enabling any renderer.
			if (_isInvisible)
				return;
			
			switch (_currentDirection)
			{
				case eDirection.BottomLeft:
					ToggleRenderers(_topRightRenderers, false);
					ToggleRenderers(_bottomRightRenderers, true);
					ToggleRenderers(_bottomRenderers, false);
					SetHorizontalScale(-1);
					break;
				case eDirection.BottomRight:
					ToggleRenderers(_topRightRenderers, false);
					ToggleRenderers(_bottomRightRenderers, true);
					ToggleRenderers(_bottomRenderers, false);
					SetHorizontalScale(1);
					break;
				case eDirection.TopLeft:
					ToggleRenderers(_topRightRenderers, true);
					ToggleRenderers(_bottomRightRenderers, false);
					ToggleRenderers(_bottomRenderers, false);
					SetHorizontalScale(-1);
					break;
				case eDirection.TopRight:
					ToggleRenderers(_topRightRenderers, true);
					ToggleRenderers(_bottomRightRenderers, false);
					ToggleRenderers(_bottomRenderers, false);
					SetHorizontalScale(1);
					break;
				case eDirection.Bottom:
					ToggleRenderers(_topRightRenderers, false);
					ToggleRenderers(_bottomRightRenderers, false);
					ToggleRenderers(_bottomRenderers, true);
					SetHorizontalScale(1);
					break;
				default:
					break;
			}

		}
	}
}
