/*
 * Loads the platform's shared "common" asset bundle once, registers the bundle and every sprite
 * atlas inside it with the resource guard, and caches those atlases by tag. The same cache then
 * serves lookups by path: a hit is answered at once, and a miss is loaded synchronously or
 * asynchronously and then stored. Unity's atlas-request event is routed to GetAtlas so late-bound
 * atlases come from this cache. Dispose releases guard references for every cached object and sets
 * a flag that makes pending async completions do nothing.
 */
using System;
using System.Collections.Generic;
using Game.Helpers;
using Game.Managers.PackManager.Interfaces;
using Game.Managers.ResourceGuard;
using UnityEngine;
using UnityEngine.U2D;

namespace Game.Managers.PackManager
{
    public class CommonBundleProvider : IBundleProvider, IDisposable
    {
        private readonly AssetBundle _commonAssetBundle;
        /// <summary>
        /// Receives AddReference for the bundle and the preloaded atlases at construction, and
        /// RemoveReference for every cached object on Dispose.
        /// </summary>
        private readonly ResourceGuard.ResourceGuard    _resourceGuard;
        /// <summary>
        /// Shared by all three getters, with two kinds of key. Atlases loaded in the constructor
        /// are keyed by their tag as-is, while assets loaded later are keyed by lowercased path. A
        /// lowercased path therefore matches an atlas entry only when that tag is already
        /// lowercase.
        /// </summary>
        private readonly Dictionary<string, UnityEngine.Object> _cachedBundleObject = new Dictionary<string, UnityEngine.Object>();
        /// <summary>
        /// Set by Dispose; async completions check it so that nothing is delivered or cached
        /// afterwards.
        /// </summary>
        private bool  isDisposed;

        /// <summary>
        /// Acts as an allow-list for GetAtlas: only tags that appear as keys here are answered.
        /// </summary>
        private readonly Dictionary<string, string> _preLoadAtlasNames = new Dictionary<string, string>()
        {
            {"CommonUIHQ", "Assets/Atlases/CommonUI/CommonUIHQ.spriteatlas"},
            {"CommonUI", "Assets/Atlases/CommonUI/CommonUI.spriteatlas"},
            {"GameUI", "Assets/Atlases/GameUI/GameUI.spriteatlas"},
            {"Environment", "Assets/Atlases/Environment/Environment.spriteatlas"},
            {"Objects", "Assets/Atlases/Objects/Objects.spriteatlas"},
            {"ResourcesUI", "Assets/Atlases/ResourcesUI/ResourcesUI.spriteatlas"},
            {"Chapters", "Assets/Atlases/Map/Chapters.spriteatlas"},
            {"Menu", "Assets/Atlases/Map/Menu.spriteatlas"},
            {"Map-01", "Assets/Atlases/Map/Map-01.spriteatlas"},
            {"Map-02", "Assets/Atlases/Map/Map-02.spriteatlas"},
            {"Map-03", "Assets/Atlases/Map/Map-03.spriteatlas"},
            {"Map-04", "Assets/Atlases/Map/Map-04.spriteatlas"},
            {"PuzzleAtlas-1", "Assets/Atlases/Puzzles/PuzzleAtlas-1.spriteatlas"},
            {"PuzzleAtlas-2", "Assets/Atlases/Puzzles/PuzzleAtlas-2.spriteatlas"},
            {"PuzzleAtlas-3", "Assets/Atlases/Puzzles/PuzzleAtlas-3.spriteatlas"},
            {"PuzzleAtlas-4", "Assets/Atlases/Puzzles/PuzzleAtlas-4.spriteatlas"},
            {"GamepadAtlas", "Assets/Atlases/GamepadAtlas/GamepadAtlas.spriteatlas"},
            {"Cabinet", "Assets/Atlases/Cabinet/Cabinet.spriteatlas"},
            {"Environment_Spine", "Assets/Atlases/Environment/Environment_Spine.spriteatlas"},
            {"Comics", "Assets/Atlases/Comics/Comics.spriteatlas"},
            {"Comics-01", "Assets/Atlases/Comics/Comics-01.spriteatlas"},
            {"Comics-02", "Assets/Atlases/Comics/Comics-02.spriteatlas"},
            {"Comics-03", "Assets/Atlases/Comics/Comics-03.spriteatlas"},
            {"Comics-04", "Assets/Atlases/Comics/Comics-04.spriteatlas"},
            {"Comics-05", "Assets/Atlases/Comics/Comics-05.spriteatlas"},
            {"PuzzleAtlas-5", "Assets/Atlases/Puzzles/PuzzleAtlas-5.spriteatlas"},
            {"Comics-06", "Assets/Atlases/Comics/Comics-06.spriteatlas"},
            {"Comics-07", "Assets/Atlases/Comics/Comics-07.spriteatlas"},
            {"Map-05", "Assets/Atlases/Map/Map-05.spriteatlas"},
            {"Wallpapers", "Assets/Atlases/Wallpapers/Wallpapers.spriteatlas"},

        };
        public CommonBundleProvider(ResourceGuard.ResourceGuard resourceGuard)
        {
            _resourceGuard = resourceGuard;
            // The bundle path is streamingAssetsPath/<Platform()>/common, so each platform reads
            // its own build of the bundle.
            _commonAssetBundle = AssetBundle.LoadFromFile(String.Format("{0}/{1}/common", Application.streamingAssetsPath, PackManager.Platform()));
            _resourceGuard.AddReference(_commonAssetBundle);
            _commonAssetBundle.LoadAllAssets<SpriteAtlas>().ForEach(x =>
            {
                // Dictionary.Add throws if two atlases in the bundle share a tag.
                _cachedBundleObject.Add(x.tag, x);
            });
            // From here on, Unity asks this provider for atlases by tag through GetAtlas.
            SpriteAtlasManager.atlasRequested += GetAtlas;
            // Runs after caching, so at this point only the preloaded atlases get references.
            _cachedBundleObject.ForEach(x => _resourceGuard.AddReference(x.Value));
        }

        /// <summary>
        /// Path keys are lowercased, so callers differing only in case share one entry. A cache hit
        /// invokes the callback synchronously before returning; a miss invokes it later from the
        /// load's completion.
        /// </summary>
        public void GetAssetFromBundleAsync<T>(string path, Action<T> callback) where T : UnityEngine.Object
        {
            path = path.ToLower();
            if (!_cachedBundleObject.ContainsKey(path))
            {
                _commonAssetBundle.LoadAssetAsync<T>(path).completed += x =>
                {
                    // After Dispose, a finished load neither calls back nor caches.
                    if (!isDisposed)
                    {
                        AssetBundleRequest abRequest = (AssetBundleRequest) x;
                        // The `as` cast yields null when the loaded object is not a T, and the
                        // callback still receives that null.
                        var static_cast = abRequest.asset as T;
                        callback.Invoke(static_cast);
                        // Two overlapping requests for the same path can both miss the cache.
                        // Without this re-check, the second completion would throw on Add.
                        if (!_cachedBundleObject.ContainsKey(path))
                            _cachedBundleObject.Add(path, abRequest.asset);
                    }
                };
            }
            else
            {
                callback.Invoke(_cachedBundleObject[path] as T);
            }
        }


        /// <summary>
        /// Synchronous variant; the callback always runs before this method returns.
        /// </summary>
        public void GetAssetFromBundle<T>(string path, Action<T> callback) where T : UnityEngine.Object
        {
            path = path.ToLower();
            if (!_cachedBundleObject.ContainsKey(path))
            {
                // Loads untyped, so the cached object is whatever asset has that name. A null
                // result is cached too, and later calls return null without reloading.
                var asset = _commonAssetBundle.LoadAsset(path);
                _cachedBundleObject.Add(path, asset);
                callback.Invoke(asset as T);
            }
            else
            {
                // The cache is shared across T, so an entry loaded for one type comes back as null
                // when requested as an incompatible type.
                callback.Invoke(_cachedBundleObject[path] as T);
            }
        }
        
        public void Dispose()
        {
            // Covers every cached value, including assets added after construction.
            _cachedBundleObject.ForEach(x => _resourceGuard.RemoveReference(x.Value));
            Debug.Log("Cached bundle objects remove from guard");
            isDisposed = true;
        }

        public void GetAtlas(string tag, Action<SpriteAtlas> callback)
        {
            // When either check fails, the callback is never invoked.
            if (_preLoadAtlasNames.ContainsKey(tag) && _cachedBundleObject.ContainsKey(tag))
            {
                callback.Invoke(_cachedBundleObject[tag] as SpriteAtlas);
            }
        }   
    }
}
