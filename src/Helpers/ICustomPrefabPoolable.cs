/*
 * Pooling hooks that give the prefab and react to spawn and despawn; the generic form also passes
 * a parameter on spawn.
 */
using UnityEngine;

namespace Game.Helpers {
    public interface ICustomPrefabPoolable {
        GameObject GetPrefab ();

        void OnSpawn ();

        void OnDespawn ();
    }
    
    /// <summary>
    /// The in modifier makes TParam1 contravariant, so an ICustomPrefabPoolable&lt;object&gt; also
    /// serves as an ICustomPrefabPoolable&lt;string&gt;.
    /// </summary>
    public interface ICustomPrefabPoolable<in TParam1> {
        GameObject GetPrefab ();

        void OnSpawn (TParam1 param);

        void OnDespawn ();
    }
    
}
