/*
 * Shows a pooled floating label for a gained resource. The pool's Reinitialize calls Spawned,
 * which activates the object, moves it to the given position, writes the count text and requests
 * the resource icon asynchronously. Despawning only deactivates the object.
 */
namespace Game.Effects.FXFloatingResources
{
    using Game.Entities;
    using Game.UI.Interfaces;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class FXFloatingResource : MonoBehaviour
    {
        private Image          _image;
        private Text           _text;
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
            // The sprite is set in the callback whenever the locator delivers it, so until then
            // the image keeps whatever sprite it already had.
            this._uiIconLocator.GetResourceIconAsync(resourceStack.ResourceType, x => this._image.sprite = x);
            // A count of 5 shows "+5". The plus sign is added whatever the value's sign.
            this._text.text = "+" + resourceStack.ResourceCount;
        }

        public void ClearText()
        {
            this._text.text = "";
        }
        
        public class Pool : MonoMemoryPool<Vector3, ResourceStack, FXFloatingResource>
        {
            protected override void Reinitialize(Vector3 p1, ResourceStack p2, FXFloatingResource item)
            {
                item.Spawned(p1, p2);
            }

            protected override void OnDespawned(FXFloatingResource item)
            {
                item.Despawned();
            }
        }
    }
}
