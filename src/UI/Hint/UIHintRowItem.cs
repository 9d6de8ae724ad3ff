/*
 * A pooled view of one resource gain: an icon and a count with a plus sign. Its Pool passes the
 * parent and the stack to Reinitialize on every Spawn. Despawned is an empty hook called on
 * return.
 */
using Game.Entities;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Hint
{
    public class UIHintRowItem : MonoBehaviour
    {
        #region CORE
        private Image          _image;
        private Text           _text;
        private IUIIconLocator _uiIconLocator;

        [Inject]
        public void Construct(Image image, Text text, IUIIconLocator iconLocator)
        {
            _uiIconLocator = iconLocator;
            _image = image;
            _text = text;
        }
        #endregion
        
        #region Rest

        private void Despawned()
        {
        }

        private void Reinitialize(Transform parentTransform, ResourceStack stack)
        {
            // Moves under the row at sibling index 1, placing it ahead of items spawned earlier.
            transform.SetParent(parentTransform, false);
            transform.SetSiblingIndex(1);
            
            // Example: a count of 5 gives +5.
            _text.text = "+" + stack.ResourceCount;
            // The icon arrives through a callback, so the sprite can change after Reinitialize
            // returns; until then the earlier sprite stays.
            _uiIconLocator.GetResourceIconAsync(stack.ResourceType, (x) => { _image.sprite = x; });
        }

        #endregion

        #region Pool

        public class Pool : MonoMemoryPool<Transform, ResourceStack, UIHintRowItem>
        {
            protected override void Reinitialize(Transform transform, ResourceStack stack, UIHintRowItem item)
            {
                base.Reinitialize(transform, stack, item);
                item.Reinitialize(transform, stack);
            }

            protected override void OnDespawned(UIHintRowItem item)
            {
                base.OnDespawned(item);
                item.Despawned();
            }
        }

        #endregion
    }
}
