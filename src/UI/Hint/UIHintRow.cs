/*
 * A titled row inside a hint, filled with pooled item views from four item pools. Spawning through
 * Pool hands four optional row definitions to Reinitialize. It first returns any earlier items to
 * their pools, then adds items for each definition that is not null. Despawning the row returns
 * its items again. The four lists record which pool each item came from, so it goes back to the
 * same one.
 */
using System.Collections.Generic;
using Game.Entities;
using UnityEngine;
using Zenject;
using UnityEngine.UI;

namespace Game.UI.Hint
{
    public class UIHintRow : MonoBehaviour
    {
        #region CORE

        /// <summary>
        /// Holds items from the plain pool, spawned for both plain and slash definitions.
        /// </summary>
        private readonly List<UIHintRowItem>        _hintRowItems         = new List<UIHintRowItem>();
        private readonly List<UIHintRowItemNegative> _hintRowItemsNegative = new List<UIHintRowItemNegative>();
        private readonly List<UIHintRowItemMixed> _hintRowItemsAdditional = new List<UIHintRowItemMixed>();
        private readonly List<UIHintRowItemText> _hintRowItemsText = new List<UIHintRowItemText>();
        private          Text _header;
        
        private UIHintRowItem.Pool _hintRowItemPool;
        private UIHintRowItemNegative.Pool _hintRowItemNegativePool;
        private UIHintRowItemMixed.Pool _hintRowItemAdditionalPool;
        private UIHintRowItemText.Pool          _hintRowItemTextPool;

        [Inject]
        public void Construct(UIHintRowItem.Pool hintRowItemPool, UIHintRowItemNegative.Pool hintRowItemNegativePool,
                              UIHintRowItemMixed.Pool hintRowItemAdditionalPool,
                              UIHintRowItemText.Pool hintRowItemTextPool, Text header)
        {
            _header = header;
            _hintRowItemPool = hintRowItemPool;
            _hintRowItemNegativePool = hintRowItemNegativePool;
            _hintRowItemAdditionalPool = hintRowItemAdditionalPool;
            _hintRowItemTextPool = hintRowItemTextPool;
        }

        #endregion

        #region Rests

        /// <summary>
        /// Called from Pool.OnDespawned, so the row's items go back to their pools together with
        /// the row.
        /// </summary>
        private void Despawned()
        {
            ClearItems();
        }

        private void ClearItems()
        {
            foreach (var item in _hintRowItems)
                _hintRowItemPool.Despawn(item);

            foreach (var itemNegative in _hintRowItemsNegative)
                _hintRowItemNegativePool.Despawn(itemNegative);
            
            foreach (var item in _hintRowItemsAdditional)
                _hintRowItemAdditionalPool.Despawn(item);

            foreach (var item in _hintRowItemsText)
                _hintRowItemTextPool.Despawn(item);
            
            
            // Lists are cleared only after every item is despawned, so a reused row starts empty.
            _hintRowItems.Clear();
            _hintRowItemsNegative.Clear();
            _hintRowItemsAdditional.Clear();
            _hintRowItemsText.Clear();
        }

        private void Reinitialize(Transform parentTransform, UIRowDefinition rowDefinition,
                                  UIRowDefinitionNegative rowDefinitionNegative,
                                  UIRowDefinitionMixed rowDefinitionMixed,
                                  UIRowDefinitionSlash rowDefinitionSlash)
        {
            ClearItems();
            // Passing false keeps the row's local layout values under the new parent. Index 1 puts
            // it right after the parent's first child.
            transform.SetParent(parentTransform, false);
            transform.SetSiblingIndex(1);


            // Any mix of definitions may be given. The header shows the last non-null one in the
            // order plain, negative, mixed, slash.
            if (rowDefinition != null)
            {
                _header.text = rowDefinition.Header;
                foreach (var item in rowDefinition.Resources)
                    _hintRowItems.Add(_hintRowItemPool.Spawn(transform, item));
            }
            
            
            if (rowDefinitionNegative != null)
            {
                _header.text = rowDefinitionNegative.Header;
                foreach (var item in rowDefinitionNegative.Resources)
                    _hintRowItemsNegative.Add(_hintRowItemNegativePool.Spawn(transform, item));
            }
            
            if (rowDefinitionMixed != null)
            {
                _header.text = rowDefinitionMixed.Header;
                // Pairs entries by index, so ResourcesNotEnough must have at least as many entries
                // as Resources. The ResourcesNotEnough entry gives the icon and first number; the
                // Resources entry gives the value after the slash.
                for(int i =0;i< rowDefinitionMixed.Resources.Length;i++)
                    _hintRowItemsAdditional.Add(_hintRowItemAdditionalPool.Spawn(transform, rowDefinitionMixed.ResourcesNotEnough[i],rowDefinitionMixed.Resources[i])   );
            }
            
            if (rowDefinitionSlash != null)
            {
                _header.text = rowDefinitionSlash.Header;
                // Each item is followed by a slash text except the last. Every new child moves to
                // sibling index 1, so later items appear before earlier ones: resources A, B, C
                // end up ordered C, /, B, /, A after the first child.
                for(int i =0;i< rowDefinitionSlash.Resources.Length;i++)
                {
                    _hintRowItems.Add( _hintRowItemPool.Spawn(transform, rowDefinitionSlash.Resources[i]));
                    if(i<rowDefinitionSlash.Resources.Length-1)
                        _hintRowItemsText.Add(_hintRowItemTextPool.Spawn(transform, "/"));
                }
            }
        }

        #endregion

        #region Pool
        /// <summary>
        /// Spawn calls Reinitialize with the five arguments: base first, then the row's own reset.
        /// OnDespawned likewise runs the base before returning the row's items.
        /// </summary>
        public class Pool : MonoMemoryPool<Transform, UIRowDefinition, UIRowDefinitionNegative, UIRowDefinitionMixed, UIRowDefinitionSlash, UIHintRow>
        {
            protected override void Reinitialize(Transform transform, UIRowDefinition rowDefinition, UIRowDefinitionNegative rowDefinitionNegative, UIRowDefinitionMixed rowDefinitionMixed, UIRowDefinitionSlash rowDefinitionSlash, UIHintRow item)
            {
                base.Reinitialize(transform, rowDefinition, rowDefinitionNegative, rowDefinitionMixed,rowDefinitionSlash, item);
                item.Reinitialize(transform, rowDefinition, rowDefinitionNegative, rowDefinitionMixed, rowDefinitionSlash);
            }

            protected override void OnDespawned(UIHintRow item)
            {
                base.OnDespawned(item);
                item.Despawned();
            }
        }
        #endregion
    }
}
