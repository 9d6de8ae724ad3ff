/*
 * A pooled win-star item. Its RectTransform anchors are cached once at injection and restored,
 * together with scale and rotation, each time the pool takes it back, so a reused star starts from
 * the same layout whatever was animated on it. The nested pool activates and places a star on
 * spawn and resets it on despawn.
 */
using UnityEngine;
using Zenject;

namespace Game.Effects.FXWinStar
{
    public class FXWinStar : MonoBehaviour
    {
        private RectTransform _rectTransform;
        private Vector2 _anchorMax;
        private Vector2 _anchorMin;

        [Inject]
        public void Construct()
        {
            _rectTransform = GetComponent<RectTransform>();
            _anchorMax = _rectTransform.anchorMax;
            _anchorMin = _rectTransform.anchorMin;
        }

        public void Despawned()
        {
            gameObject.SetActive(false);
            _rectTransform.anchorMax = _anchorMax;
            _rectTransform.anchorMin = _anchorMin;
            transform.localScale = Vector3.one;
            transform.rotation = Quaternion.identity;
        }

        /// <summary>
        /// Sets the world position, not the anchored position.
        /// </summary>
        public void Spawned(Vector3 position)
        {
            gameObject.SetActive(true);
            transform.position = position;
        }

        public RectTransform GetRectTransform()
        {
            return _rectTransform;
        }
        
        public class Pool : MonoMemoryPool<Vector3, FXWinStar>
        {
            protected override void Reinitialize(Vector3 p1, FXWinStar item)
            {
                item.Spawned(p1);
            }

            protected override void OnDespawned(FXWinStar item)
            {
                item.Despawned();
            }
        }
    }
}
