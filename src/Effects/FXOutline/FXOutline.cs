/*
 * A pooled outline sprite placed around an object. Each spawn scales it relative to the scale
 * captured at injection. It loads a new outline sprite asynchronously only when the type or
 * thickness differs from the last request. Despawning deactivates it and restores the captured
 * scale.
 */
namespace Game.Effects.FXOutline
{
    using Game.UI.Interfaces;
    using UnityEngine;
    using Zenject;

    public class FXOutline : MonoBehaviour
    {
        /// <summary>
        /// Reinitialize skips the icon request when type and thickness match these values, so a
        /// first spawn as Green and Fat keeps the prefab's own sprite.
        /// </summary>
        private EOutlineType      _currentType      = EOutlineType.Green;
        private EOutlineThickness _currentThickness = EOutlineThickness.Fat;

        private SpriteRenderer    _spriteRenderer;
        private IUIIconLocator    _uiIconLocator;
        private Vector3           _initializedScale;

        [Inject]
        public void Construct(IUIIconLocator uiIconLocator, SpriteRenderer spriteRenderer)
        {
            this._uiIconLocator = uiIconLocator;
            this._spriteRenderer = spriteRenderer;
            // The scale is captured once so size multipliers never compound. A prefab scale of 2
            // with size 1.5 always gives 3.
            this._initializedScale = this.transform.localScale;
        }

        public void Reinitialize(EOutlineType type, EOutlineThickness thickness, float size)
        {
            this.transform.localScale = this._initializedScale * size;
            
            if (this._currentType != type || this._currentThickness != thickness)
            {
                this._uiIconLocator.GetOutlineIconAsync(type, thickness, (x) =>
                {
                    // Unity's overloaded null check also catches a renderer destroyed before the
                    // asynchronous load finished.
                    if (this._spriteRenderer != null)
                    {
                        this._spriteRenderer.sprite = x;
                    }
                });
                
                this._currentType = type;
                this._currentThickness = thickness;
            }
        }

        public void OnDespawned()
        {
            this.gameObject.SetActive(false);
            this.transform.localScale = this._initializedScale;
        }

        public class Pool : MonoMemoryPool<EOutlineType, EOutlineThickness, float, FXOutline>
        {
            protected override void Reinitialize(EOutlineType type, EOutlineThickness thickness, float size, FXOutline item)
            {
                base.Reinitialize(type, thickness, size, item);
                item.Reinitialize(type, thickness, size);
            }

            protected override void OnDespawned(FXOutline item)
            {
                base.OnDespawned(item);
                item.OnDespawned();
            }
        }

        public enum EOutlineType
        {
            Red,
            Green,
            Gold
        }
        
        public enum EOutlineThickness
        {
            Thin,
            Fat,
            Middle
        }
    }
}
