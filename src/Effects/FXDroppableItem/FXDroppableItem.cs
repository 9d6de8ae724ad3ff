/*
 * A pooled flying icon that shows either a bonus icon or a coin icon. The pool's string tag picks
 * which Spawned overload runs, and each overload activates the item, resets its tint and scale,
 * and requests its sprite asynchronously.
 */
using Game.Managers.BonusManager.Interfaces;
using Game.UI.Interfaces;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.Effects.FXDroppableItem
{
    public class FXDroppableItem : MonoBehaviour
    {
        public class Pool : MonoMemoryPool<Vector3, string, object, FXDroppableItem>
        {
            protected override void Reinitialize(Vector3 p1, string p2, object type, FXDroppableItem item)
            {
                // The "bonus" tag needs the object argument to be a boxed BonusType; a tag other
                // than "bonus" or "coin" skips Spawned and leaves position and sprite unchanged.
                if (p2 == "bonus")
                {
                    item.Spawned(p1, (BonusType)type);
                }
                else if (p2 == "coin")
                {
                    item.Spawned(p1);
                }
            }

            protected override void OnDespawned(FXDroppableItem item)
            {
                item.Despawned();
            }
        }

        private Image _image;
        private IUIIconLocator _uiIconLocator;

        [Inject]
        public void Construct(IUIIconLocator uiIconLocator, Image image)
        {
            _uiIconLocator = uiIconLocator;
            _image = image;
        }

        public void Despawned()
        {
            gameObject.SetActive(false);
            // Position and scale are reset on despawn, so the next spawn starts from a known
            // transform.
            transform.position = Vector3.zero;
            transform.localScale = Vector3.one;
        }

        public void Spawned(Vector3 position, BonusType type)
        {
            gameObject.SetActive(true);
            transform.position = position;
            _image.color = Color.white;
            transform.localScale = Vector3.one;
            // The icon name is the enum name plus "Market", e.g. a value named X asks for
            // "XMarket"; the sprite is applied when the locator calls back.
            _uiIconLocator.GetIconToStringAsync(type + "Market", x => { _image.sprite = x; });
        }

        public void Spawned(Vector3 position)
        {
            gameObject.SetActive(true);
            transform.position = position;
            _image.color = Color.white;
            transform.localScale = Vector3.one;
            _uiIconLocator.GetIconToStringAsync("Coin0", x => { _image.sprite = x; });
        }

        public Image GetImage()
        {
            return _image;
        }
    }
}
