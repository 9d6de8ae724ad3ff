/*
 * A pooled floating label showing a resource icon with a negative amount. The pool calls Spawned
 * with a position and a stack, then Despawned when FXFloatingResourcesManager's rise animation
 * completes.
 */
namespace Game.Effects.FXFloatingResources
{
    using Entities;
    using Game.UI.Interfaces;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class FXNegativeFloatingResource : MonoBehaviour
    {
        public class Pool : MonoMemoryPool<Vector3, ResourceStack, FXNegativeFloatingResource>
        {
            protected override void Reinitialize(Vector3 p1, ResourceStack p2, FXNegativeFloatingResource item)
            {
                item.Spawned(p1, p2);
            }

            protected override void OnDespawned(FXNegativeFloatingResource item)
            {
                item.Despawned();
            }
        }


        private Image _image;
        private Text _text;
        private IUIIconLocator _uiIconLocator;

        [Inject]
        public void Construct(IUIIconLocator uiIconLocator, Image image, Text text)
        {
            this._uiIconLocator = uiIconLocator;
            this._image = image;
            this._text = text;
        }

        public void Despawned()
        {
            this.gameObject.SetActive(false);
        }

        public void Spawned(Vector3 position, ResourceStack resourceStack)
        {
            this.gameObject.SetActive(true);
            this.transform.position = position;
            // The sprite loads asynchronously by resource type, so the previous sprite may show
            // briefly on a reused instance.
            this._uiIconLocator.GetResourceIconAsync(resourceStack.ResourceType, x => { this._image.sprite = x; });
            // Prefixes the count with a minus sign, so a count of 5 reads "-5".
            this._text.text = "-" + resourceStack.ResourceCount;
        }
    }
}
