/*
 * At start, moves the current track-0 animation of a SkeletonAnimation on this object to a random
 * time between its animation start and end, so that copies don't play in lockstep.
 */
using Spine.Unity;
using UnityEngine;

namespace Game.Entities.Interactable.Components
{
	public class SkeletonAnimationOffset : MonoBehaviour
	{
		private void Start()
		{
			var skeletonAnimation = GetComponent<SkeletonAnimation>();
			if (skeletonAnimation)
			{
				var trackEntry = skeletonAnimation.AnimationState.GetCurrent(0);
				var randomTime = Random.Range(trackEntry.AnimationStart, trackEntry.AnimationEnd);
				trackEntry.TrackTime = randomTime;
			}
		}
	}
}
