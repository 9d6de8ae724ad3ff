/*
 * A pooled view of one resource cost: an icon and a count with a minus sign, the counterpart of
 * UIHintRowItem. Its Pool forwards the parent and stack to Reinitialize on Spawn and calls the
 * empty Despawned hook on return.
 */
using Game.Entities;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Hint
{
    public class UIHintRowItemNegative : MonoBehaviour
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
            transform.SetParent(parentTransform, false);
            transform.SetSiblingIndex(1);
            
            // Example: a count of 4 gives -4, and the icon follows asynchronously.
            _text.text = "-" + stack.ResourceCount;
            _uiIconLocator.GetResourceIconAsync(stack.ResourceType, (x) => { _image.sprite = x; });
        }

        #endregion

        #region Pool

        public class Pool : MonoMemoryPool<Transform, ResourceStack, UIHintRowItemNegative>
        {
            protected override void Reinitialize(Transform transform, ResourceStack stack, UIHintRowItemNegative item)
            {
                base.Reinitialize(transform, stack, item);
                item.Reinitialize(transform, stack);
            }

            protected override void OnDespawned(UIHintRowItemNegative item)
            {
                base.OnDespawned(item);
                item.Despawned();
            }
        }

        #endregion
    }
}
