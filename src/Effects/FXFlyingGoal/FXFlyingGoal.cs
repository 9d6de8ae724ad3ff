/*
 * A pooled goal icon that flies across the screen. Spawned reactivates it at the given position
 * and restores white color and unit scale, which a previous flight's tweens can leave changed. It
 * then requests the flying variant of the goal icon. GetImage exposes the Image so callers can
 * animate it directly.
 */
namespace Game.Effects.FXFlyingGoal
{
    using Game.UI.Interfaces;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class FXFlyingGoal : MonoBehaviour
    {
        private Image          _image;
        private IUIIconLocator _uiIconLocator;

        [Inject]
        public void Construct(IUIIconLocator uiIconLocator, Image image)
        {
            this._uiIconLocator = uiIconLocator;
            this._image = image;
        }

        public void Despawned()
        {
            this.gameObject.SetActive(false);
        }

        public void Spawned(Vector3 position, string goalIcon)
        {
            this.gameObject.SetActive(true);
            this.transform.position = position;
            this._image.color = Color.white;
            this.transform.localScale = Vector3.one;
            
            // The icon key is the given name with "_flying" appended, so "star" requests
            // "star_flying".
            this._uiIconLocator.GetGoalIconAsync(goalIcon + "_flying", x => this._image.sprite = x);
        }

        public Image GetImage()
        {
            return this._image;
        }
        
        public class Pool : MonoMemoryPool<Vector3, string, FXFlyingGoal>
        {
            protected override void Reinitialize(Vector3 p1, string p2, FXFlyingGoal item)
            {
                item.Spawned(p1, p2);
            }

            protected override void OnDespawned(FXFlyingGoal item)
            {
                item.Despawned();
            }
        }
    }
}
