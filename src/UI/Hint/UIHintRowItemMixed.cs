/*
 * A pooled view pairing two resource amounts under one icon, shown as a number and a slash number.
 * UIHintRow spawns it with the ResourcesNotEnough and Resources entries at the same index. Only
 * the first stack's type picks the icon.
 */
using Game.Entities;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Hint
{
    public class UIHintRowItemMixed : MonoBehaviour
    {
        #region CORE
        private Image          _image;
        private Text           _textFirst;
        private Text           _textSecond;
        private IUIIconLocator _uiIconLocator;

        /// <summary>
        /// The two texts are told apart by the First and Second ids bound in
        /// UIHintRowItemMixedInstaller.
        /// </summary>
        [Inject]
        public void Construct(Image image, [Inject(Id = "First")] Text text1,[Inject(Id = "Second")] Text text2, IUIIconLocator iconLocator)
        {
            _uiIconLocator = iconLocator;
            _image = image;
            _textFirst = text1;
            _textSecond = text2;
        }
        #endregion

        #region Rest

        private void Despawned()
        {
        }

        private void Reinitialize(Transform parentTransform, ResourceStack stack,ResourceStack stack2)
        {
            transform.SetParent(parentTransform, false);
            transform.SetSiblingIndex(1);
            
            // Example: stacks with counts 3 and 10 give 3 in the first text and /10 in the second.
            _textFirst.text = stack.ResourceCount.ToString();
            _textSecond.text="/"+ stack2.ResourceCount;
            // Loaded asynchronously, so the sprite is set when the callback fires.
            _uiIconLocator.GetResourceIconAsync(stack.ResourceType, (x) => { _image.sprite = x; });
        }

        #endregion

        #region Pool

        public class Pool : MonoMemoryPool<Transform, ResourceStack, ResourceStack, UIHintRowItemMixed>
        {
            protected override void Reinitialize(Transform transform, ResourceStack stack, ResourceStack stack2, UIHintRowItemMixed item)
            {
                base.Reinitialize(transform, stack, stack2, item);
                item.Reinitialize(transform, stack, stack2);
            }

            protected override void OnDespawned(UIHintRowItemMixed item)
            {
                base.OnDespawned(item);
                item.Despawned();
            }
        }

        #endregion
    }
}
