/*
 * Restarts the current track-0 animation of this object's SkeletonGraphic each time an
 * OpenWindowSignal fires. Construct subscribes to the signal and Dispose removes that
 * subscription.
 */
using System;
using Game.UI.Windows.Signals;
using Spine;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.Components
{
	public class OpenAnimationComponent : MonoBehaviour, IDisposable
	{
		private SignalBus _signalBus;
		private SkeletonGraphic _skeletonGraphic;

		[Inject]
		public void Construct(SignalBus signalBus)
		{
			_signalBus = signalBus;
			_skeletonGraphic = GetComponent<SkeletonGraphic>();
			_signalBus?.Subscribe<OpenWindowSignal>(OnOpenWindow);
		}

		public void OnOpenWindow()
		{
			// If nothing is playing on track 0 there is nothing to restart; otherwise setting
			// TrackTime to 0 replays the animation from its start.
			TrackEntry trackEntry = _skeletonGraphic.AnimationState.GetCurrent(0);
			if (trackEntry != null)
			{
				trackEntry.TrackTime = 0f;
			}
		}

		public void Dispose()
		{
			_signalBus?.Unsubscribe<OpenWindowSignal>(OnOpenWindow);
		}
	}
}
