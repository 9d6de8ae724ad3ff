/*
 * At start, delays the current track-0 animation of a SkeletonAnimation on this object by Delay
 * plus a random 0.05 to 0.15 s.
 */
using Spine.Unity;
using UnityEngine;

namespace Game.Entities.Interactable.Components
{
	public class SkeletonAnimationDelay : MonoBehaviour
	{
		public float Delay;
		private void Start()
		{
			var skeletonAnimation = GetComponent<SkeletonAnimation>();
			if (skeletonAnimation)
			{
				var trackEntry = skeletonAnimation.AnimationState.GetCurrent(0);
				trackEntry.Delay = (Delay + Random.Range(0.05f, 0.15f));
			}
		}
	}
}
