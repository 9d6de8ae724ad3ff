/*
 * A pooled button that offers one resource type, shows that type's small icon and passes the type
 * to a callback when clicked. The nested pool resets the button with a type and callback on each
 * spawn and deactivates it on despawn. The comparer orders buttons by type, and the small
 * installer binds one button as a singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Entities.Enums;
using Game.Entities.Interactable.States;
using Game.UI.Interfaces;
using Game.UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace Game.UI.SelectableResources
{
    public class UISelectableResourcesButton : MonoBehaviour
    {
        private IUIIconLocator _uiIconLocator;
        
        [SerializeField] private Image _iconImage;
        [SerializeField] private Button _button;
        
        private EResourceType _type;
        
        [Zenject.Inject]
        public void Construct(IUIIconLocator uiIconLocator)
        {
            _uiIconLocator = uiIconLocator;
            // The button is taken from this GameObject at injection, replacing any serialized
            // reference.
            _button = GetComponent<Button>();
        }

        /// <summary>
        /// Listeners are cleared and added again on every spawn, so a reused button runs only the
        /// callback of its current use.
        /// </summary>
        private void Reinitialize(EResourceType type, Action<EResourceType> callback)
        {
            _type = type;
            // The sprite is set whenever the locator calls back, which may be after this method
            // has returned.
            _uiIconLocator.GetResourceIconMiniAsync(_type, x =>
            {
                _iconImage.sprite = x;
            });

            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                callback(_type);
                // Clearing the listeners after the callback makes each spawn answer a single
                // click; later clicks do nothing until the next spawn.
                _button.onClick.RemoveAllListeners();
            });
        }

        /// <summary>
        /// This hides object.GetType, so it returns the resource type only when called through a
        /// UISelectableResourcesButton reference.
        /// </summary>
        public EResourceType GetType() => _type;
        
        public class Pool : Zenject.MonoMemoryPool<EResourceType, Action<EResourceType>, UISelectableResourcesButton>
        {
            protected override void Reinitialize(EResourceType type, Action<EResourceType> callback, UISelectableResourcesButton item)
            {
                base.Reinitialize(type, callback, item);
                item.Reinitialize(type, callback);
            }

            protected override void OnDespawned(UISelectableResourcesButton item)
            {
                base.OnDespawned(item);
                item.gameObject.SetActive(false);
            }
        }

        public class Comparer : IComparer<UISelectableResourcesButton>
        {
            public int Compare(UISelectableResourcesButton x, UISelectableResourcesButton y)
            {
                // Orders buttons by the enum's underlying value, ascending. If either side is
                // null, both lifted comparisons are false and the result is 0.
                if (x?.GetType() < y?.GetType())
                {
                    return -1;
                }
                
                if (x?.GetType() > y?.GetType())
                {
                    return 1;
                }

                return 0;
            }
        }
    }

    public class UISelectableResourcesButtonInstaller : Zenject.Installer<UISelectableResourcesButtonInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UISelectableResourcesButton>().AsSingle();
        }
    }
}
