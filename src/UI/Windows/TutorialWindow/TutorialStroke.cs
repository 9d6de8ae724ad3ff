/*
 * Pooled Spine stroke marker that starts dotted and can switch once to solid. On spawn the pool
 * passes a position and scale, and Reinitialize places the object, shows the dotted graphic and
 * rewinds its animation. NextState moves from dotted to solid and rewinds that animation.
 * Despawning hides the object, zeroes its scale and resets the state.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.TutorialWindow
{
    public class TutorialStroke : MonoBehaviour
    {
        /// <summary>
        /// Spawn arguments are position then scale; both hooks call the base first, then the item's
        /// own handler.
        /// </summary>
        public class Pool : MonoMemoryPool<Vector3 /* position */, Vector3 /* scale */, TutorialStroke>
        {
            protected override void Reinitialize(Vector3 position, Vector3 scale, TutorialStroke item)
            {
                base.Reinitialize(position, scale, item);
                item.Reinitialize(position, scale);
            }

            protected override void OnDespawned(TutorialStroke item)
            {
                base.OnDespawned(item);
                item.OnDespawned();
            }
        }

        /// <summary>
        /// None marks a despawned stroke, Dotted a fresh spawn and Solid the end state. NextState
        /// acts only on Dotted, so later calls have no effect.
        /// </summary>
        private enum EState
        {
            None,
            Dotted,
            Solid
        }

        public SkeletonGraphic Solid;
        public SkeletonGraphic Dotted;

        private RectTransform _rectTransform;

        private EState _state = EState.None;

        [Inject]
        public void Construct()
        {
            _rectTransform = GetComponent<RectTransform>();

            // Turned off so the strokes take no UI raycasts and clicks reach what lies beneath.
            Solid.raycastTarget = false;
            Dotted.raycastTarget = false;

            Solid.gameObject.SetActive(false);
            Dotted.gameObject.SetActive(true);
        }

        public void Reinitialize(Vector3 position, Vector3 scale)
        {
            _rectTransform.position = position;
            transform.localScale = scale;

            Solid.gameObject.SetActive(false);
            Dotted.gameObject.SetActive(true);
            // Setting the track 0 entry's TrackTime to zero restarts that animation. The null
            // checks cover a skeleton with no state or no current entry yet.
            var trackEntry = Dotted.AnimationState?.GetCurrent(0);
            if (trackEntry != null)
            {
                trackEntry.TrackTime = 0.0f;
            }

            _state = EState.Dotted;
            gameObject.SetActive(true);
        }

        public void OnDespawned()
        {
            gameObject.SetActive(false);
            transform.localScale = Vector3.zero;

            _state = EState.None;
        }

        public void NextState()
        {
            switch (_state)
            {
                case EState.Dotted:
                    Solid.gameObject.SetActive(true);
                    Dotted.gameObject.SetActive(false);
                    var trackEntry = Solid.AnimationState?.GetCurrent(0);
                    if (trackEntry != null)
                    {
                        trackEntry.TrackTime = 0.0f;
                    }

                    _state = EState.Solid;
                    break;
            }
        }
    }
}
