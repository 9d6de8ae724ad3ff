/*
 * A pooled reward icon for chest contents: the pool hands each spawn a position, an icon name and
 * a count, and the item places itself, loads its sprite and shows the count.
 */
using System.Linq;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.Effects.FXChestItem
{
    public class FXChestItem : MonoBehaviour
    {
        public class Pool : MonoMemoryPool<Vector3, string, int, FXChestItem>
        {
            protected override void Reinitialize(Vector3 position, string p1, int p2, FXChestItem item)
            {
                item.Spawned(position, p1, p2);
            }

            protected override void OnDespawned(FXChestItem item)
            {
                item.Despawned();
            }
        }

        private IUIIconLocator _uiIconLocator;
        private Image _image;
        private Text _count;

        [Inject]
        public void Construct(IUIIconLocator uiIconLocator)
        {
            _uiIconLocator = uiIconLocator;
            // Picks the child Image named exactly "Image", inactive ones included; First throws if
            // there is none.
            _image = GetComponentsInChildren<Image>(true).First(x => x.name.Equals("Image"));
            _count = GetComponentInChildren<Text>(true);
        }

        public void Spawned(Vector3 position, string type, int count)
        {
            transform.position = position;
            // Starts at zero scale, so it stays invisible until the manager's tween grows it.
            transform.localScale = Vector3.zero;
            _uiIconLocator.GetIconToStringAsync(type, x => { _image.sprite = x; });
            // Only counts above one get a label, e.g. 3 shows "+3" and 1 shows nothing.
            if (count > 1)
            {
                _count.text = $"+{count}";
            }
            else
            {
                _count.text = string.Empty;
            }

            gameObject.SetActive(true);
        }

        public void Despawned()
        {
            gameObject.SetActive(false);
        }
    }
}
