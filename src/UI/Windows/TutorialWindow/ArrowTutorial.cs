/*
 * Places and shows one directional Spine arrow next to a target for the tutorial. Play picks a
 * child SkeletonGraphic by arrow type and restarts it. It then moves the object to a point offset
 * in the arrow's direction and brings it to the front. Stop freezes and hides every child arrow
 * and the object itself, and Awake calls it so arrows start hidden.
 */
using System;
using DG.Tweening;
using Game.Helpers;
using Spine.Unity;
using UnityEngine;

namespace Game.UI.Windows.TutorialWindow
{
    public class ArrowTutorial : MonoBehaviour
    {
        /// <summary>
        /// Each value plus one is a child index: Down gives 0, DownRight 1, Right 2, UpRight 3 and
        /// Up 4. The SkeletonGraphic children must follow this order. Empty returns before any
        /// indexing.
        /// </summary>
        [Serializable]
        public enum EArrowType
        {
            Down = -1,
            DownRight = 0,
            Right = 1,
            UpRight = 2,
            Up = 3,
            Empty = 4
        }

        private Sequence _animationSequence;

        private RectTransform _rectTransform;
        private SkeletonGraphic[] _skeletonGraphics;

        private void Awake()
        {
            _skeletonGraphics = GetComponentsInChildren<SkeletonGraphic>();
            Stop();

            _rectTransform = GetComponent<RectTransform>();
        }

        public RectTransform GetRectTransform()
        {
            return _rectTransform;
        }

        public void Play(Bounds bounds, Vector3 pos, float aspect, EArrowType type)
        {
            if (type == EArrowType.Empty)
            {
                Stop();
                return;
            }

            var tempOffset = Vector3.zero;
            var direction = Vector3.zero;

            // bounds.size.normalized is the size scaled to length one, so offsets use unit
            // components. For example, size (3,4,0) gives (0.6,0.8,0), so UpRight yields
            // (0.6,0.8,0) before the aspect scaling below.
            switch (type)
            {
                case EArrowType.Down:
                    tempOffset += bounds.size.normalized.y * Vector3.down;
                    direction += Vector3.down;
                    break;

                case EArrowType.DownRight:
                    tempOffset += bounds.size.normalized.x * Vector3.right;
                    tempOffset += bounds.size.normalized.y * Vector3.down;
                    direction += Vector3.down + Vector3.right;
                    break;

                case EArrowType.Right:
                    tempOffset += bounds.size.normalized.x * Vector3.right;
                    direction += Vector3.right;
                    break;

                case EArrowType.UpRight:
                    tempOffset += bounds.size.normalized.x * Vector3.right;
                    tempOffset += bounds.size.normalized.y * Vector3.up;
                    direction += Vector3.up + Vector3.right;
                    break;

                case EArrowType.Up:
                    tempOffset += bounds.size.normalized.y * Vector3.up;
                    direction += Vector3.up;
                    break;
            }

            // timeScale 1 undoes the zero set by Stop, and Initialize(true) rebuilds the skeleton
            // so the animation starts over.
            _skeletonGraphics[(int)type + 1].timeScale = 1;
            _skeletonGraphics[(int)type + 1].Initialize(true);
            _skeletonGraphics[(int)type + 1].gameObject.SetActive(true);

            GetRectTransform().position = pos + tempOffset * aspect;
            GetRectTransform().SetAsLastSibling();

            gameObject.SetActive(true);
        }

        public void Stop()
        {
            _animationSequence?.Kill(true);
            _skeletonGraphics.ForEach(x =>
            {
                x.timeScale = 0;
                x.gameObject.SetActive(false);
            });
            gameObject.SetActive(false);
        }
    }
}
