/*
 * Hands out UI sprites by name from two sprite atlases requested from the bundle provider at
 * construction: one for general icons and one for gamepad icons. Each public getter builds a
 * sprite name from its arguments and passes it to one of two lookups. A lookup answers at once
 * from a per-atlas cache or from the atlas when that atlas is loaded, and otherwise queues the
 * request. When an atlas arrives, its callback stores it, answers the queued requests in order and
 * clears the queue. The general atlas also pre-caches resource sprites, and a name missing from an
 * atlas yields null.
 */
namespace Game.Managers.PackManager
{
    using System;
    using System.Collections.Generic;

    using UnityEngine.U2D;
    using UnityEngine;

    using BoosterManager.Interfaces;
    using BonusManager.Interfaces;
    using Entities.Enums;
    using GoalManager.Interfaces;

    using SpellManager;

    using UI.Hint;
    using UI.Interfaces;

    using Interfaces;

    using Effects.FXOutline;

    public class UIIconLocatorBundle : IUIIconLocator
    {
        private const string NameAtlas = "Assets/Atlases/ResourcesUI/ResourcesUI.spriteatlas";
        private const string GamepadNameAtlas = "Assets/Atlases/GamepadAtlas/GamepadAtlas.spriteatlas";
        
        private SpriteAtlas _spriteAtlas;
        private SpriteAtlas _gamepadSpriteAtlas;

        /// <summary>
        /// Only non-null sprites are stored, so a name missing from the atlas is looked up again on
        /// every request.
        /// </summary>
        private readonly Dictionary<string, Sprite> _cachedSprites = new Dictionary<string, Sprite>();
        private readonly Dictionary<string, Sprite> _cachedGamepadIcons = new Dictionary<string, Sprite>();

        /// <summary>
        /// Requests that arrive before the matching atlas loads, kept as name and callback pairs in
        /// arrival order.
        /// </summary>
        private readonly List<Tuple<string, Action<Sprite>>> _requestQueue = new List<Tuple<string, Action<Sprite>>>();
        private readonly List<Tuple<string, Action<Sprite>>> _gamepadRequestQueue = new List<Tuple<string, Action<Sprite>>>();

        /// <summary>
        /// Both atlas loads start here, and until each callback fires, every request for that atlas
        /// waits in its queue.
        /// </summary>
        public UIIconLocatorBundle(IBundleProvider bundleProvider)
        {
            bundleProvider.GetAssetFromBundleAsync<SpriteAtlas>(NameAtlas, SaveAndCachedAtlas);

            bundleProvider.GetAssetFromBundleAsync<SpriteAtlas>(GamepadNameAtlas, SaveAndCachedGamepadAtlas);
        }

        public void GetResourceIconAsync(EResourceType resourceType, Action<Sprite> callback)
        {
            GetIconFromAtlasAsync(resourceType.ToString(), callback);
        }

        public void GetGoalIconAsync(IGoal goal, Action<Sprite> callback)
        {
            GetIconFromAtlasAsync(goal.GetGoalIcon(), callback);
        }

        public void GetGoalIconAsync(string goalIcon, Action<Sprite> callback)
        {
            GetIconFromAtlasAsync(goalIcon, callback);
        }

        public void GetBoosterIconAsync(IBooster booster, string syffix, Action<Sprite> callback)
        {
            // The suffix is appended with no separator, so an icon name A with suffix B asks for
            // the sprite AB.
            GetIconFromAtlasAsync(booster.GetBoosterIcon() + syffix, callback);
        }

        public void GetGamepadIconAsync(string icon, Action<Sprite> callback)
        {
            GetGamepadIconFromAtlasAsync(icon.ToString(), callback);
        }

        public void GetBonusIconAsync(IBonus bonus, string syffix, Action<Sprite> callback)
        {
            GetIconFromAtlasAsync(bonus.GetBonusIcon() + syffix, callback);
        }

        public void GetWorkerIconAsync(EWorkerType worker, Action<Sprite> callback)
        {
            GetIconFromAtlasAsync(worker.ToString(), callback);
        }

        public void GetStandIconAsync(string standIcon, Action<Sprite> callback)
        {
            GetIconFromAtlasAsync(standIcon, callback);
        }

        public void GetIconToStringAsync(string name, Action<Sprite> callback)
        {
            GetIconFromAtlasAsync(name, callback);
        }

        public void GetSpellIconAsync(ESpellType type, string syffix, Action<Sprite> callback)
        {
            // The name is the enum text, then Spell, then the suffix; a type printing as Fire with
            // suffix 2 asks for FireSpell2.
            GetIconFromAtlasAsync(type + "Spell" + syffix, callback);
        }

        public void GetSpellBackIconAsync(ESpellType type, string syffix, Action<Sprite> callback)
        {
            GetIconFromAtlasAsync(type + "Back" + syffix, callback);
        }

        public void GetHintIconAsync(UIHint.UIHintType hint, Action<Sprite> callback)
        {
            // When the value prints as several names joined by a comma and space, as enum ToString
            // does for flag combinations, removing that separator turns A, B into AB.
            GetIconFromAtlasAsync(hint.ToString().Replace(", ", ""), callback);
        }

        public void GetFlyingResourceIconAsync(EResourceEffectType resourceType, int num, Action<Sprite> callback)
        {
            // The number is appended directly, so an effect type printing as X with num 3 asks for
            // X3.
            GetIconFromAtlasAsync($"{resourceType}{num}", callback);
        }

        public void GetFlyingResourceGoldIconAsync(EResourceEffectType resourceType, int num, Action<Sprite> callback)
        {
            GetIconFromAtlasAsync($"{resourceType}Gold{num}", callback);
        }

        public void GetResourceIconMiniAsync(EResourceType resourceType, Action<Sprite> callback)
        {
            GetIconFromAtlasAsync(resourceType + "Mini", callback);
        }

        public void GetResourceTapIconAsync(EResourceType resourceType, Action<Sprite> callback)
        {
            GetIconFromAtlasAsync(resourceType + "Tap", callback);
        }

        public void GetOutlineIconAsync(FXOutline.EOutlineType type, FXOutline.EOutlineThickness thickness,
            Action<Sprite> callback)
        {
            GetIconFromAtlasAsync("Outline" + type + thickness, callback);
        }

        /// <summary>
        /// Synchronous lookup called from SaveAndCachedAtlas, which runs it only after _spriteAtlas
        /// has been set.
        /// </summary>
        private Sprite GetIconFromAtlas(string name)
        {
            if (!_cachedSprites.TryGetValue(name, out var sprite))
            {
                sprite = _spriteAtlas.GetSprite(name);
                if (sprite != null)
                {
                    _cachedSprites.Add(name, sprite);
                }
            }

            return sprite;
        }

        private Sprite GetGamepadtIconFromAtlas(string name)
        {
            if (!_cachedGamepadIcons.TryGetValue(name, out var sprite))
            {
                sprite = _gamepadSpriteAtlas.GetSprite(name);
                if (sprite != null)
                {
                    _cachedGamepadIcons.Add(name, sprite);
                }
            }

            return sprite;
        }

        /// <summary>
        /// Callers must accept either an immediate call, possibly with null, or a delayed one made
        /// when the atlas arrives.
        /// </summary>
        private void GetIconFromAtlasAsync(string name, Action<Sprite> callback)
        {
            if (_spriteAtlas != null)
            {
                if (!_cachedSprites.TryGetValue(name, out var sprite))
                {
                    sprite = _spriteAtlas.GetSprite(name);
                    if (sprite != null)
                    {
                        _cachedSprites.Add(name, sprite);
                    }
                }

                callback.Invoke(sprite);
            }
            else
            {
                _requestQueue.Add(Tuple.Create(name, callback));
            }
        }

        private void GetGamepadIconFromAtlasAsync(string name, Action<Sprite> callback)
        {
            if (_gamepadSpriteAtlas != null)
            {
                if (!_cachedGamepadIcons.TryGetValue(name, out var sprite))
                {
                    sprite = _gamepadSpriteAtlas.GetSprite(name);
                    if (sprite != null)
                    {
                        _cachedGamepadIcons.Add(name, sprite);
                    }
                }

                callback.Invoke(sprite);
            }
            else
            {
                _gamepadRequestQueue.Add(Tuple.Create(name, callback));
            }
        }

        private void SaveAndCachedAtlas(SpriteAtlas atlas)
        {
            _spriteAtlas = atlas;
            // For every EResourceType value this pre-caches the names suffixed 0 to 4, the Tap
            // name and the bare name, so three resource types give 21 lookups; names absent from
            // the atlas stay uncached.
            foreach (var resourceType in (EResourceType[]) Enum.GetValues(typeof(EResourceType)))
            {
                for (int i = 0; i < 5; i++)
                {
                    GetIconFromAtlas($"{resourceType}{i}");
                }

                GetIconFromAtlas(resourceType + "Tap");
                GetIconFromAtlas(resourceType.ToString());
            }

            // Queued requests are answered after the pre-caching, in queue order, and clearing
            // afterwards means each callback runs once; a callback that asks again now finds the
            // atlas set, so it cannot add to the queue mid-loop.
            foreach (var tuple in _requestQueue)
            {
                tuple.Item2(GetIconFromAtlas(tuple.Item1));
            }

            _requestQueue.Clear();
        }

        private void SaveAndCachedGamepadAtlas(SpriteAtlas atlas)
        {
            _gamepadSpriteAtlas = atlas;

            // Gamepad requests get no pre-caching, so each queued name is looked up directly and
            // then the queue is cleared.
            foreach (var tuple in _gamepadRequestQueue)
            {
                tuple.Item2(GetGamepadtIconFromAtlas(tuple.Item1));
            }

            _gamepadRequestQueue.Clear();
        }
    }
}
