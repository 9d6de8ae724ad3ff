/*
 * Pooled map items. OnSpawn takes the pool's Settings, moves and realigns the item and plays its
 * start effect, OnInteraction plays a sound, and OnDespawn plays the finish effect.
 * StarSpellPoints builds on this: after spawning it hops aside. On landing, or on an earlier
 * interaction, it flies to the spell bar, fires a signal that adds its Count to the spell points
 * and hands itself to the spawner for despawn.
 */
using System;
using DG.Tweening;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using Game.Effects.FXPlayer;
using Game.Entities.Settings;
using Game.Helpers;
using Game.Managers.AudioManager;
using Game.Managers.GameItemManager;
using Game.UI.SpellBar;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Game.Entities.GameItem
{
    /// <summary>
    /// Реализация игрового итема. 
    /// </summary>
    public class GameItemEntity : MapEntity, Interfaces.IGameItem, ICustomPrefabPoolable<GameItemEntity.Settings>
    {
        /// <summary>
        /// Spawn parameters passed in by the pool; Prefab is what GetPrefab reports back.
        /// </summary>
        public class Settings
        {
            public int Count;
            public Vector3 Position;
            public GameObject Prefab;
        }

        protected SignalBus _signalBus;
        protected IGameItemSpawner _gameItemSpawner;
        protected FXPlayer _fxPlayer;
        protected AudioManager _audioManager;

        public EGameItem GameItem;
        public FXSettings FXSettings;
        public Game.Entities.Settings.AudioSettings AudioSettings;

        protected Settings _currentSettings;

        public virtual void OnSpawn(Settings param)
        {
            _currentSettings = param;

            transform.position = _currentSettings.Position;
            _alignManager.Realign(this);

            if (FXSettings.OnStarted != null)
            {
                // The effect is placed at the item's position offset by -2 on Z.
                _fxPlayer.Play(FXSettings.OnStarted,
                    new VectorPositionProvider(Vector3.back * 2 + GetPosition()));
            }
        }

        /// <summary>
        /// Returns null until the first OnSpawn has stored settings.
        /// </summary>
        public GameObject GetPrefab() => _currentSettings?.Prefab ?? null;

        public Vector3 GetPosition()
        {
            return transform.position;
        }

        public virtual void OnDespawn()
        {
            if (FXSettings.OnFinished != null)
            {
                _fxPlayer.Play(FXSettings.OnFinished,
                    new VectorPositionProvider(Vector3.back * 2 + GetPosition()));
            }
        }

        /// <summary>
        /// Base items always accept input; InputHandler checks this before it calls OnInteraction.
        /// </summary>
        public virtual bool IsAvailable()
        {
            return true;
        }

        public virtual void OnInteraction()
        {
            _audioManager.Play(AudioSettings.Interaction, AudioManager.EPlayMode.Single);
        }

        [Inject]
        public void Construct(SignalBus signalBus, IGameItemSpawner gameItemSpawner, FXPlayer fxPlayer,
            AudioManager audioManager)
        {
            _audioManager = audioManager;
            _fxPlayer = fxPlayer;
            _signalBus = signalBus;
            _gameItemSpawner = gameItemSpawner;
        }
    }

    /// <summary>
    /// Осколки заклинаний
    /// </summary>
    #region StarSpellPoints

    public class StarSpellPoints : GameItemEntity
    {
        private Sequence _sequence;
        private float _spawnTime = -1;

        [Inject] private UISpellBar _uiSpellBar;

        public override void OnSpawn(Settings param)
        {
            base.OnSpawn(param);

            // Hops once (height 1, 0.5 s) to a point one unit away in a random XY direction. On
            // landing it collects itself through OnInteraction, with no click needed.
            _sequence = DOTween.Sequence().Append(transform.DOJump(GetPosition() + (Vector3) Random.insideUnitCircle.normalized, 1, 1, 0.5f))
                .OnComplete(() => { OnInteraction(); });

            _spawnTime = Time.realtimeSinceStartup;
        }

        public override void OnDespawn()
        {
            // Passing true completes the hop tween before killing it.
            _sequence.Kill(true);
            _spawnTime = -1;

            base.OnDespawn();
            // Rotation is reset so a pooled instance starts unrotated on its next spawn.
            transform.localRotation = Quaternion.identity;
        }

        public override void OnInteraction()
        {
            base.OnInteraction();

            if (FXSettings.OnBonusApplyed != null)
            {
                _fxPlayer.Play(FXSettings.OnBonusApplyed,
                    new VectorPositionProvider(Vector3.back * 2 + GetPosition()));
            }
            
            // Killing the hop without completing it keeps the hop's OnComplete from calling this
            // method a second time after a click.
            _sequence.Kill();
            transform.localRotation = Quaternion.identity;
            _spawnTime = -1;
            // Flies along a Catmull-Rom path from the current position to the spell bar in 0.5 s.
            // Only on arrival are the points awarded, using Count from the spawn settings, and the
            // item despawned.
            DOTween.Sequence()
                .Append(transform.DOPath(new Vector3[] {transform.position, _uiSpellBar.GetPosition()}, 0.5f, PathType.CatmullRom))
                .OnComplete(() =>
                {
                    _signalBus.Fire(new Managers.SpellManager.IncreaseSpellPointSignal
                        {Point = _currentSettings.Count});
                    _gameItemSpawner.DespawnItem(this);
                });
        }
    }

    #endregion
}
