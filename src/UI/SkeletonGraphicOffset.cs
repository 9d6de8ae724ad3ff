/*
 * Starts a Spine UI skeleton's current track-0 animation at a random point in its range, so copies
 * of the same graphic do not animate in step.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

namespace Game.UI
{
    public class SkeletonGraphicOffset : MonoBehaviour
    {
        private void Start()
        {
            SkeletonGraphic skeleton = GetComponent<SkeletonGraphic>();

            // Unity's bool check skips objects that lack the component.
            if (skeleton)
            {
                TrackEntry entry = skeleton.AnimationState.GetCurrent(0);
                float randTime = UnityEngine.Random.Range(entry.AnimationStart, entry.AnimationEnd);
                entry.TrackTime = randTime;
            }
        }
    }
}
