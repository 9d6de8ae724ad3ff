/*
 * Pooled marker placed at an anchored position on spawn and hidden on despawn through the Zenject
 * pool hooks.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.TutorialWindow
{
    public class TutorialTimebar : MonoBehaviour
    {
        public class Pool : MonoMemoryPool<Vector3 /* position */, TutorialTimebar>
        {
            protected override void Reinitialize(Vector3 position, TutorialTimebar item)
            {
                base.Reinitialize(position, item);
                item.Reinitialize(position);
            }

            protected override void OnDespawned(TutorialTimebar item)
            {
                base.OnDespawned(item);
                item.OnDespawned();
            }
        }

        private RectTransform _rectTransform;

        [Inject]
        public void Construct()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        public void Reinitialize(Vector3 position)
        {
            // The Vector3 converts to Vector2 here, so z is dropped, and the position is relative
            // to the anchors rather than world space.
            _rectTransform.anchoredPosition = position;
            gameObject.SetActive(true);
        }

        public void OnDespawned()
        {
            gameObject.SetActive(false);
        }
    }
}
