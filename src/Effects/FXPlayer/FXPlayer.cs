/*
 * Plays pooled particle effects and returns them to the pool once they stop. Initialize warms the
 * pool for every prefab in the injected list. Play spawns, tracks and starts an effect. Tick
 * releases finished effects, and Dispose releases whatever is still tracked.
 */
namespace Game.Effects.FXPlayer
{
    using System;
    using System.Collections.Generic;
    using Game.Helpers;
    using UnityEngine;
    using Zenject;

    public class FXPlayer : ITickable, IInitializable, IDisposable
    {
        public FXPlayer(GameObject[] prefabList, CustomPrefabPool<FXPlayable.Settings, FXPlayable> memoryPool)
        {
            this._prefabList = prefabList;
            this._memoryPool = memoryPool;
        }

        private readonly List<FXPlayable> _playableList = new List<FXPlayable>();

        private readonly CustomPrefabPool<FXPlayable.Settings, FXPlayable> _memoryPool;
        private readonly GameObject[]                    _prefabList;

        public void Dispose()
        {
            foreach (var playable in this._playableList)
            {
                this.Despawn(playable);
            }

            this._playableList.Clear();
        }

        public void Initialize()
        {
            foreach (var prefab in this._prefabList)
            {
                this._memoryPool.WarmUp(prefab);
            }
        }

        public void Tick()
        {
            foreach (var playable in this._playableList)
            {
                // Removing an item invalidates the enumerator, so the loop breaks after one
                // removal. At most one finished effect is released per tick, and the rest wait for
                // later ticks.
                if (!playable.IsPlaying())
                {
                    this._playableList.Remove(playable);
                    this.Despawn(playable);
                    break;
                }
            }
        }

        private FXPlayable Spawn(GameObject prefab, FXPlayable.Settings settings)
        {
            return this._memoryPool.Spawn(prefab, settings);
        }

        private void Despawn(FXPlayable playable)
        {
            // Unity's implicit bool check skips effects whose objects were already destroyed.
            if (playable)
            {
                this._memoryPool.Despawn(playable);
            }
        }

        public FXPlayable Play(GameObject prefab, IPositionProvider target, float timeout = -1f)
        {
            var playable = this.Spawn(prefab,
                new FXPlayable.Settings
                {
                    Prefab           = prefab,
                    PositionProvider = target,
                    Timeout          = timeout,
                    UseTimeout       = timeout > 0f
                });

            this._playableList.Add(playable);

            playable.Play();

            return playable;
        }
    }
}
