/*
 * Keeps a counter, shows it in a Text and plays a Spine animation on each increase. Start looks up
 * the skeleton and the first Image in this object or its children, so the other methods need Start
 * to have run.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Windows.WinWindow.Components
{
    public class CoinsSlot : MonoBehaviour
    {
        [SerializeField] private Text textCount;
        private SkeletonGraphic skeletonGraphic;
        private int count;
        private Transform point;

        void Start()
        {
            if (textCount == null)
            {
                textCount = GetComponentInChildren<Text>();
            }

            skeletonGraphic = GetComponentInChildren<SkeletonGraphic>();
            point = GetComponentInChildren<Image>().transform;
        }

        public void IncreaseCount()
        {
            // Plays animation "2" once on track 0, then queues "idle" to loop right after it.
            skeletonGraphic.AnimationState.SetAnimation(0, "2", false);
            skeletonGraphic.AnimationState.AddAnimation(0, "idle", true, 0);
            count++;
            UpdateText();
        }

        public void ResetSlot()
        {
            count = 0;
            UpdateText();
        }

        public Vector3 GetPoint()
        {
            // World position of the Image found in Start.
            return point.position;
        }

        private void UpdateText()
        {
            // Nonzero counts get a plus sign: 3 shows "+3", while 0 shows "0".
            textCount.text = (count != 0 ? "+" : "") + count;
        }
    }
}
