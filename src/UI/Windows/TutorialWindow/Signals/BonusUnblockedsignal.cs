/*
 * Signal carrying one RectTransform; the tutorial installer declares it.
 */
using UnityEngine;

namespace Game.UI.Windows.TutorialWindow.Signals
{
	public class BonusUnblockedSignal
	{
		public RectTransform Rect;
	}
}
