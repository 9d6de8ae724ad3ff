/*
 * Checks that icons, sprite atlases and other assets are served from the common bundle. Requests
 * made before the bundle has loaded wait and are answered in the order they were made. Only listed
 * atlas tags are answered, and later requests for an asset that has already loaded are answered
 * from the cache.
 */
using System.Collections.Generic;
using Game.Entities.Enums;
using Game.Managers.PackManager.Interfaces;
using Game.Tests.Support;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.U2D;
using Xunit;

namespace Game.Tests.Services
{
    public class BundleTests
    {
        [Fact]
        public void IconsAskedBeforeTheAtlasArrives_AreAnsweredInOrderFromTheCommonBundle()
        {
            using var game = new GameHost();
            var icons = game.Resolve<IUIIconLocator>();
            var answered = new List<string>();

            icons.GetResourceIconAsync(EResourceType.Coin, s => answered.Add(s.name));
            icons.GetIconToStringAsync("Wood", s => answered.Add(s.name));
            // Nothing is answered in the same frame as the request.
            Assert.Empty(answered);
            game.RunUntil(() => answered.Count == 2, 5);

            // The sprites arrive as "(Clone)" copies, in request order.
            Assert.Equal(new[] { "Coin(Clone)", "Wood(Clone)" }, answered);
            var missing = new List<Sprite>();
            icons.GetResourceIconMiniAsync(EResourceType.Coin, missing.Add);
            // The coin has no mini icon, so the callback gets null straight away.
            Assert.Equal(new Sprite[] { null }, missing);
        }

        [Fact]
        public void AtlasRequests_AreAnsweredOnlyForListedTagsTheBundleHolds()
        {
            using var game = new GameHost();
            var answered = new List<string>();

            foreach (string tag in new[] { "ResourcesUI", "GamepadAtlas", "Wallpapers", "Unlisted" })
                SpriteAtlasManager.RequestAtlas(tag, atlas => answered.Add(atlas.tag));

            // Wallpapers and Unlisted get no atlas, and the two tags that are answered come in
            // request order.
            Assert.Equal(new[] { "ResourcesUI", "GamepadAtlas" }, answered);
        }

        [Fact]
        public void BundleAssets_AreFoundWhateverTheCaseOfTheirPath_AndCachedAfterTheFirstLoad()
        {
            using var game = new GameHost();
            var bundle = game.Resolve<IBundleProvider>();
            AudioClip first = null, second = null;

            // The extension and path are given in mixed case.
            bundle.GetAssetFromBundleAsync<AudioClip>("Assets/Audio/Content/Music/Victory.WAV", c => first = c);
            Assert.Null(first);
            game.RunUntil(() => first != null, 5);
            // Answered at once, without a frame, from the cache.
            bundle.GetAssetFromBundleAsync<AudioClip>("assets/audio/content/music/victory.wav", c => second = c);

            // The clip loaded is ten seconds long, and the cached answer is the same object.
            Assert.Equal(10f, first.length);
            Assert.Same(first, second);
        }
    }
}
