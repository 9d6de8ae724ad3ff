/*
 * A pooled view that shows a single string among resource items; UIHintRow uses it for the slash
 * between items. Spawn passes the parent and the text to Reinitialize, and the object keeps its
 * text until the next spawn.
 */
using Game.Entities;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Hint
{
    public class UIHintRowItemText : MonoBehaviour
    {
        #region CORE
        private Text           _text;
        private IUIIconLocator _uiIconLocator;

        [Inject]
        public void Construct(Text text, IUIIconLocator iconLocator)
        {
            _uiIconLocator = iconLocator;
            _text = text;
        }
        #endregion
        
        #region Rest

        private void Despawned()
        {
        }

        private void Reinitialize(Transform parentTransform, string text)
        {
            // Like the other items, it moves to sibling index 1 of the row, so it lands right
            // before the items spawned earlier.
            transform.SetParent(parentTransform, false);
            transform.SetSiblingIndex(1);
            
            _text.text = text;
        }

        #endregion

        #region Pool

        public class Pool : MonoMemoryPool<Transform, string, UIHintRowItemText>
        {
            protected override void Reinitialize(Transform transform, string text, UIHintRowItemText item)
            {
                base.Reinitialize(transform, text, item);
                item.Reinitialize(transform, text);
            }

            protected override void OnDespawned(UIHintRowItemText item)
            {
                base.OnDespawned(item);
                item.Despawned();
            }
        }

        #endregion
    }
}
