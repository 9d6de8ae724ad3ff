/*
 * A pooled particle effect that follows a position provider each frame and reports whether it is
 * still playing, so FXPlayer can release it when it finishes. When a positive timeout is set,
 * LateUpdate counts it down and turns emission off, letting live particles die out. IsPlaying
 * stays true for 15 frames and until a particle has existed, then turns false when no particles
 * remain.
 */
namespace Game.Effects.FXPlayer
{
    using System.Linq;
    using Game.Helpers;
    using UnityEngine;

    public class FXPlayable : MonoBehaviour, ICustomPrefabPoolable<FXPlayable.Settings>
    {
        public class Settings
        {
            public IPositionProvider PositionProvider;
            public GameObject        Prefab;
            public float             Timeout;
            public bool              UseTimeout;
        }

        /// <summary>
        /// The grace period in frames: IsPlaying returns true until LateUpdate has counted this
        /// many frames since Play.
        /// </summary>
        private const int            SkipFrames = 15;
        private       int            _currentFrame;
        private       Settings       _currentSettings;
        protected     bool           _isParticlesCreated;
        /// <summary>
        /// Collected once in Awake from active children, so systems added later are not tracked.
        /// </summary>
        protected     ParticleSystem[] _particleSystems;

        public GameObject GetPrefab()
        {
            return this._currentSettings.Prefab;
        }

        public void OnSpawn(Settings param)
        {
            this._currentSettings = param;
            this.transform.position = this._currentSettings.PositionProvider.GetPosition();
        }

        public void OnDespawn()
        {
        }

        public void Awake()
        {
            this._particleSystems = this.GetComponentsInChildren<ParticleSystem>();
        }

        public void Play()
        {
            this._isParticlesCreated = false;
            this._currentFrame       = 0;
            foreach (var particleSystem in this._particleSystems)
            {
                // Clearing drops particles left over from a previous use of this pooled instance.
                // Emission is turned back on because an earlier timeout may have disabled it.
                particleSystem.Clear(true);

                var settings = particleSystem.emission;
                settings.enabled = true;

                particleSystem.Play(true);
            }
        }

        public virtual void Stop()
        {
            foreach (var particleSystem in this._particleSystems)
            {
                try
                {
                    particleSystem?.Stop(true);
                }
                catch (MissingReferenceException _)
                {
                    // ignored
                }
            }
        }

        public virtual bool IsPlaying()
        {
            if (this._currentFrame < SkipFrames || !this._isParticlesCreated)
            {
                return true;
            }

            return this._particleSystems.Sum(x => x.particleCount) > 0;
        }

        private void LateUpdate()
        {
            this.transform.position = this._currentSettings.PositionProvider.GetPosition();

            if (this._currentSettings.UseTimeout)
            {
                // Emission turns off only on the frame the timer crosses from positive to zero or
                // below. For example, a timeout of 0.5 with 0.3 s frames goes 0.5, 0.2, -0.1 and
                // disables emission on the second frame.
                var prevTime = this._currentSettings.Timeout;
                this._currentSettings.Timeout -= Time.deltaTime;

                if (prevTime > 0f && this._currentSettings.Timeout <= 0f)
                {
                    foreach (var particleSystem in this._particleSystems)
                    {
                        var settings = particleSystem.emission;
                        settings.enabled = false;
                    }
                }
            }

            if (this._currentFrame < SkipFrames)
            {
                this._currentFrame++;
            }

            if (!this._isParticlesCreated)
            {
                foreach (var particleSystem in this._particleSystems)
                {
                    if (particleSystem.particleCount > 0)
                    {
                        this._isParticlesCreated = true;
                        return;
                    }
                }
            }
        }
    }
}
